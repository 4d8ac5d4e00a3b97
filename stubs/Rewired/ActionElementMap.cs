// Stand-in for Rewired's ActionElementMap: one binding in a controller map, from a controller element to an action and pole.
namespace Rewired
{
	public class ActionElementMap
	{
		private string mElementIdentifierName;

		internal ActionElementMap(int id, int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType,
			AxisRange axisRange, bool invert, ModifierKeyFlags modifierKeyFlags)
		{
			this.id = id;
			Set(actionId, axisContribution, elementIdentifierId, elementType, axisRange, invert, modifierKeyFlags);
		}

		/// <summary>
		/// Unique among all element maps while the program runs (not saved).
		/// </summary>
		public int id { get; }
		public int actionId { get; private set; }
		public Pole axisContribution { get; private set; }
		public int elementIdentifierId { get; private set; }
		public ControllerElementType elementType { get; private set; }

		/// <summary>
		/// Full for buttons; for an axis element, the part of the axis that is bound.
		/// </summary>
		public AxisRange axisRange { get; private set; }
		public bool invert { get; private set; }
		public ModifierKeyFlags modifierKeyFlags { get; private set; }
		public ControllerMap controllerMap { get; internal set; }

		/// <summary>
		/// The element's name on the map's controller, or by the kind of controller when the map has none yet.
		/// </summary>
		public string elementIdentifierName
		{
			get
			{
				if (controllerMap != null)
				{
					string name = controllerMap.ElementName(elementIdentifierId);
					if (name != null)
					{
						return name;
					}
				}
				if (mElementIdentifierName != null)
				{
					return mElementIdentifierName;
				}
				return (controllerMap != null ? controllerMap.DefaultElementName(elementIdentifierId) : null) ?? "Element " + elementIdentifierId;
			}
		}

		internal void Set(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType,
			AxisRange axisRange, bool invert, ModifierKeyFlags modifierKeyFlags)
		{
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			this.elementIdentifierId = elementIdentifierId;
			this.elementType = elementType;
			this.axisRange = elementType == ControllerElementType.Button ? AxisRange.Full : axisRange;
			this.invert = invert;
			this.modifierKeyFlags = modifierKeyFlags;
			mElementIdentifierName = null;
		}

		internal void SetStoredName(string name)
		{
			mElementIdentifierName = name;
		}

		/// <summary>
		/// Both bind the same physical element (the same key, button, or overlapping part of an axis).
		/// </summary>
		internal bool SameElement(ActionElementMap other)
		{
			if (other.elementType != elementType || other.elementIdentifierId != elementIdentifierId || other.modifierKeyFlags != modifierKeyFlags)
			{
				return false;
			}
			if (elementType == ControllerElementType.Axis)
			{
				return axisRange == AxisRange.Full || other.axisRange == AxisRange.Full || axisRange == other.axisRange;
			}
			return true;
		}

		/// <summary>
		/// What this binding adds to its action's value for the given controller, in -1..1.
		/// </summary>
		internal float Contribution(Controller controller)
		{
			float sign = axisContribution == Pole.Negative ? -1f : 1f;
			if (elementType == ControllerElementType.Button)
			{
				return controller.GetButtonValue(elementIdentifierId) ? (invert ? -sign : sign) : 0f;
			}

			float raw = controller.GetAxisValue(elementIdentifierId);
			float value;
			switch (axisRange)
			{
				case AxisRange.Positive:
					value = raw > 0f ? raw : 0f;
					break;
				case AxisRange.Negative:
					value = raw < 0f ? -raw : 0f;
					break;
				default:
					value = raw;
					break;
			}
			return value * sign * (invert ? -1f : 1f);
		}
	}
}
