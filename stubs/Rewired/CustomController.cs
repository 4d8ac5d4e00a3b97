// Stand-in for Rewired's CustomController: a controller fed by code; each element is named after an action and drives that action of its player directly.
using System.Collections.Generic;

namespace Rewired
{
	public sealed class CustomController : ControllerWithAxes
	{
		private readonly Dictionary<string, int> mElementIds = new Dictionary<string, int>();
		private readonly List<string> mElementNames = new List<string>();
		private readonly List<ControllerElementType> mElementTypes = new List<ControllerElementType>();

		internal CustomController(int id)
			: base(ControllerType.Custom, id, "Custom Controller " + id, "Custom Controller", "Custom Controller")
		{
		}

		/// <summary>
		/// Sets the button element with this name, making it on first use; while pressed it presses the
		/// action of the same name for the owning player.
		/// </summary>
		public void SetButtonValue(string name, bool value)
		{
			SetButtonValue(ElementId(name, ControllerElementType.Button), value);
		}

		/// <summary>
		/// Sets the axis element with this name, making it on first use; its value feeds the axis of the
		/// action of the same name for the owning player.
		/// </summary>
		public void SetAxisValue(string name, float value)
		{
			SetAxisValue(ElementId(name, ControllerElementType.Axis), value);
		}

		internal override ControllerElementType? GetElementType(int elementIdentifierId)
		{
			return elementIdentifierId >= 0 && elementIdentifierId < mElementTypes.Count ? mElementTypes[elementIdentifierId] : (ControllerElementType?)null;
		}

		internal override string GetElementName(int elementIdentifierId)
		{
			return elementIdentifierId >= 0 && elementIdentifierId < mElementNames.Count ? mElementNames[elementIdentifierId] : "Element " + elementIdentifierId;
		}

		private int ElementId(string name, ControllerElementType elementType)
		{
			int elementId;
			if (!mElementIds.TryGetValue(name ?? string.Empty, out elementId))
			{
				elementId = mElementNames.Count;
				mElementIds.Add(name ?? string.Empty, elementId);
				mElementNames.Add(name ?? string.Empty);
				mElementTypes.Add(elementType);
			}
			return elementId;
		}
	}
}
