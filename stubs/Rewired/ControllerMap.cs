// Stand-in for Rewired's ControllerMap: the bindings of one controller in one category and layout, with edits, conflict checks and an XML round trip.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
	public class ControllerMap
	{
		private static int sNextMapId;
		private static int sNextElementMapId;

		private readonly List<ActionElementMap> mElementMaps = new List<ActionElementMap>();
		private bool mEnabled = true;

		/// <summary>
		/// The player and controller the map belongs to once added with Player.controllers.maps.AddMap;
		/// null for a map on its own (a default map, or one just read from XML).
		/// </summary>
		internal Player mPlayer;
		internal Controller mController;

		/// <summary>
		/// Makes an empty map (host side, e.g. to build default maps). The category and layout are looked
		/// up by name; an unknown name is added to ReInput.mapping.
		/// </summary>
		public ControllerMap(ControllerType controllerType, string categoryName = "Default", string layoutName = "Default")
			: this(controllerType, ReInput.mapping.CategoryFor(categoryName).id, ReInput.mapping.LayoutId(layoutName))
		{
		}

		private ControllerMap(ControllerType controllerType, int categoryId, int layoutId)
		{
			id = sNextMapId++;
			this.controllerType = controllerType;
			this.categoryId = categoryId;
			this.layoutId = layoutId;
		}

		/// <summary>
		/// Unique among all maps while the program runs (not saved).
		/// </summary>
		public int id { get; }
		public ControllerType controllerType { get; }

		/// <summary>
		/// The controller's id, or -1 while the map belongs to no controller.
		/// </summary>
		public int controllerId { get { return mController != null ? mController.id : -1; } }
		public int categoryId { get; }
		public int layoutId { get; }

		/// <summary>
		/// A disabled map gives its actions no input.
		/// </summary>
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled != value)
				{
					mEnabled = value;
					ReInput.Changed();
				}
			}
		}

		public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
		{
			return GetElementMapsWithAction(actionId);
		}

		public ActionElementMap[] GetElementMapsWithAction(int actionId)
		{
			return mElementMaps.FindAll(m => m.actionId == actionId).ToArray();
		}

		/// <summary>
		/// Empty when no action has this name.
		/// </summary>
		public ActionElementMap[] GetElementMapsWithAction(string actionName)
		{
			InputAction action = ReInput.mapping.GetAction(actionName);
			return action != null ? GetElementMapsWithAction(action.id) : new ActionElementMap[0];
		}

		public ActionElementMap GetFirstElementMapWithAction(int actionId)
		{
			return mElementMaps.Find(m => m.actionId == actionId);
		}

		public ActionElementMap GetFirstElementMapWithAction(string actionName)
		{
			InputAction action = ReInput.mapping.GetAction(actionName);
			return action != null ? GetFirstElementMapWithAction(action.id) : null;
		}

		public bool ContainsAction(int actionId)
		{
			return mElementMaps.Exists(m => m.actionId == actionId);
		}

		/// <summary>
		/// Binds an element to an action. False when the element does not exist on the map's controller
		/// (or, on a keyboard map, is not a key) or is of another type.
		/// </summary>
		public bool CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert)
		{
			ActionElementMap elementMap;
			return Create(actionId, axisContribution, elementIdentifierId, elementType, axisRange, invert, ModifierKeyFlags.None, out elementMap);
		}

		public bool CreateElementMap(ElementAssignment assignment, out ActionElementMap elementMap)
		{
			return Create(assignment.actionId, assignment.axisContribution, AssignedElementId(assignment), AssignedElementType(assignment),
				AssignedAxisRange(assignment), assignment.invert, assignment.modifierKeyFlags, out elementMap);
		}

		/// <summary>
		/// Rebinds the element map whose id is assignment.elementMapId in place (it keeps its id); creates a
		/// new one when the map has no such element map.
		/// </summary>
		public bool ReplaceElementMap(ElementAssignment assignment, out ActionElementMap elementMap)
		{
			elementMap = mElementMaps.Find(m => m.id == assignment.elementMapId);
			if (elementMap == null)
			{
				return CreateElementMap(assignment, out elementMap);
			}

			int elementId = AssignedElementId(assignment);
			ControllerElementType elementType = AssignedElementType(assignment);
			if (!IsValidElement(elementId, elementType))
			{
				return false;
			}
			elementMap.Set(assignment.actionId, assignment.axisContribution, elementId, elementType, AssignedAxisRange(assignment),
				assignment.invert, assignment.modifierKeyFlags);
			ReInput.Changed();
			return true;
		}

		public bool DeleteElementMap(int elementMapId)
		{
			int index = mElementMaps.FindIndex(m => m.id == elementMapId);
			if (index < 0)
			{
				return false;
			}
			mElementMaps[index].controllerMap = null;
			mElementMaps.RemoveAt(index);
			ReInput.Changed();
			return true;
		}

		/// <summary>
		/// Deletes every button binding of the action; true when any was deleted.
		/// </summary>
		public bool DeleteButtonMapsWithAction(int actionId)
		{
			bool deleted = false;
			foreach (ActionElementMap elementMap in mElementMaps.FindAll(m => m.actionId == actionId && m.elementType == ControllerElementType.Button))
			{
				deleted |= DeleteElementMap(elementMap.id);
			}
			return deleted;
		}

		/// <summary>
		/// Calls the handler for every other binding of the same element (same key or button, or an
		/// overlapping part of the same axis) that conflicts with the given one: in this map, and, when this
		/// map belongs to a player, in that player's other maps for the same controller whose categories
		/// are user-assignable (if this map's category is too).
		/// </summary>
		public void ForEachElementAssignmentConflict(ActionElementMap elementMap, Action<ActionElementMap> handler)
		{
			foreach (ActionElementMap conflict in FindConflicts(elementMap, false))
			{
				handler(conflict);
			}
		}

		/// <summary>
		/// Deletes the conflicts ForEachElementAssignmentConflict lists; with checkOtherPlayers, also those in
		/// other players' maps for the same controller. Returns how many were deleted.
		/// </summary>
		public int RemoveElementAssignmentConflicts(ActionElementMap elementMap, bool checkOtherPlayers)
		{
			List<ActionElementMap> conflicts = FindConflicts(elementMap, checkOtherPlayers);
			foreach (ActionElementMap conflict in conflicts)
			{
				conflict.controllerMap.DeleteElementMap(conflict.id);
			}
			return conflicts.Count;
		}

		/// <summary>
		/// The map as XML: its controller type, category, layout, enabled flag and element maps.
		/// </summary>
		public string ToXmlString()
		{
			InputCategory category = ReInput.mapping.GetCategory(categoryId);
			XElement root = new XElement("ControllerMap",
				new XAttribute("controllerType", controllerType),
				new XAttribute("categoryId", categoryId),
				new XAttribute("category", category != null ? category.name : string.Empty),
				new XAttribute("layoutId", layoutId),
				new XAttribute("layout", ReInput.mapping.LayoutName(layoutId) ?? string.Empty),
				new XAttribute("enabled", mEnabled));

			foreach (ActionElementMap elementMap in mElementMaps)
			{
				root.Add(new XElement("ActionElementMap",
					new XAttribute("actionId", elementMap.actionId),
					new XAttribute("elementType", elementMap.elementType),
					new XAttribute("elementIdentifierId", elementMap.elementIdentifierId),
					new XAttribute("elementIdentifierName", elementMap.elementIdentifierName),
					new XAttribute("axisRange", elementMap.axisRange),
					new XAttribute("axisContribution", elementMap.axisContribution),
					new XAttribute("invert", elementMap.invert),
					new XAttribute("modifierKeyFlags", (int)elementMap.modifierKeyFlags)));
			}
			return root.ToString(SaveOptions.DisableFormatting);
		}

		/// <summary>
		/// Reads a map written by ToXmlString. Null (with an error logged) when the text is not such a map or
		/// was saved for another controller type. Element map ids are new.
		/// </summary>
		public static ControllerMap CreateFromXml(ControllerType controllerType, string xmlString)
		{
			try
			{
				XElement root = XElement.Parse(xmlString);
				if (root.Name.LocalName != "ControllerMap")
				{
					throw new FormatException("the root element is <" + root.Name.LocalName + ">, not <ControllerMap>");
				}

				string savedType = (string)root.Attribute("controllerType");
				if (savedType != null && Parse<ControllerType>(savedType) != controllerType)
				{
					Debug.LogError(string.Format("Rewired: the XML map is for a {0} controller, not a {1}.", savedType, controllerType));
					return null;
				}

				string categoryName = (string)root.Attribute("category");
				int categoryId = string.IsNullOrEmpty(categoryName) ? (int?)root.Attribute("categoryId") ?? 0 : ReInput.mapping.CategoryFor(categoryName).id;
				string layoutName = (string)root.Attribute("layout");
				int layoutId = string.IsNullOrEmpty(layoutName) ? (int?)root.Attribute("layoutId") ?? 0 : ReInput.mapping.LayoutId(layoutName);

				ControllerMap map = new ControllerMap(controllerType, categoryId, layoutId);
				map.mEnabled = (bool?)root.Attribute("enabled") ?? true;

				foreach (XElement element in root.Elements("ActionElementMap"))
				{
					ActionElementMap elementMap = new ActionElementMap(sNextElementMapId++,
						(int)element.Attribute("actionId"),
						Parse<Pole>((string)element.Attribute("axisContribution") ?? "Positive"),
						(int)element.Attribute("elementIdentifierId"),
						Parse<ControllerElementType>((string)element.Attribute("elementType") ?? "Button"),
						Parse<AxisRange>((string)element.Attribute("axisRange") ?? "Full"),
						(bool?)element.Attribute("invert") ?? false,
						(ModifierKeyFlags)((int?)element.Attribute("modifierKeyFlags") ?? 0));
					elementMap.SetStoredName((string)element.Attribute("elementIdentifierName"));
					elementMap.controllerMap = map;
					map.mElementMaps.Add(elementMap);
				}
				return map;
			}
			catch (Exception e)
			{
				Debug.LogError("Rewired: could not read the controller map XML: " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// A copy belonging to no player or controller, with new element map ids.
		/// </summary>
		internal ControllerMap Clone()
		{
			ControllerMap map = new ControllerMap(controllerType, categoryId, layoutId);
			map.mEnabled = mEnabled;
			foreach (ActionElementMap source in mElementMaps)
			{
				ActionElementMap elementMap = new ActionElementMap(sNextElementMapId++, source.actionId, source.axisContribution,
					source.elementIdentifierId, source.elementType, source.axisRange, source.invert, source.modifierKeyFlags);
				elementMap.SetStoredName(source.elementIdentifierName);
				elementMap.controllerMap = map;
				map.mElementMaps.Add(elementMap);
			}
			return map;
		}

		internal IList<ActionElementMap> ElementMaps { get { return mElementMaps; } }

		/// <summary>
		/// The element's name on the map's controller; null while the map belongs to no controller.
		/// </summary>
		internal string ElementName(int elementIdentifierId)
		{
			return mController != null ? mController.GetElementName(elementIdentifierId) : null;
		}

		/// <summary>
		/// The element's name on a typical controller of the map's type, for a map without a controller.
		/// </summary>
		internal string DefaultElementName(int elementIdentifierId)
		{
			switch (controllerType)
			{
				case ControllerType.Keyboard:
					return ReInput.controllers.Keyboard.GetElementName(elementIdentifierId);
				case ControllerType.Mouse:
					return ReInput.controllers.Mouse.GetElementName(elementIdentifierId);
				case ControllerType.Joystick:
					int axisCount = Joystick.kDefaultAxisNames.Length;
					if (elementIdentifierId >= 0 && elementIdentifierId < axisCount)
					{
						return Joystick.kDefaultAxisNames[elementIdentifierId];
					}
					if (elementIdentifierId >= axisCount && elementIdentifierId < axisCount + Joystick.kDefaultButtonNames.Length)
					{
						return Joystick.kDefaultButtonNames[elementIdentifierId - axisCount];
					}
					break;
			}
			return null;
		}

		private bool Create(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange,
			bool invert, ModifierKeyFlags modifierKeyFlags, out ActionElementMap elementMap)
		{
			if (!IsValidElement(elementIdentifierId, elementType))
			{
				elementMap = null;
				return false;
			}

			elementMap = new ActionElementMap(sNextElementMapId++, actionId, axisContribution, elementIdentifierId, elementType, axisRange, invert, modifierKeyFlags);
			elementMap.controllerMap = this;
			mElementMaps.Add(elementMap);
			ReInput.Changed();
			return true;
		}

		private bool IsValidElement(int elementIdentifierId, ControllerElementType elementType)
		{
			if (mController != null)
			{
				return mController.GetElementType(elementIdentifierId) == elementType;
			}
			if (controllerType == ControllerType.Keyboard)
			{
				return elementType == ControllerElementType.Button && elementIdentifierId > 0;
			}
			return elementIdentifierId >= 0;
		}

		private List<ActionElementMap> FindConflicts(ActionElementMap elementMap, bool checkOtherPlayers)
		{
			List<ActionElementMap> conflicts = new List<ActionElementMap>();
			if (elementMap == null)
			{
				return conflicts;
			}

			List<ControllerMap> maps = new List<ControllerMap>();
			maps.Add(this);
			InputCategory category = ReInput.mapping.GetCategory(categoryId);
			if (mController != null && category != null && category.userAssignable)
			{
				foreach (Player player in ReInput.players.AllPlayers)
				{
					if (player != mPlayer && !checkOtherPlayers)
					{
						continue;
					}
					foreach (ControllerMap map in player.controllers.maps.GetMaps(mController))
					{
						InputCategory mapCategory = ReInput.mapping.GetCategory(map.categoryId);
						if (map != this && mapCategory != null && mapCategory.userAssignable)
						{
							maps.Add(map);
						}
					}
				}
			}

			foreach (ControllerMap map in maps)
			{
				foreach (ActionElementMap other in map.mElementMaps)
				{
					if (other != elementMap && other.SameElement(elementMap))
					{
						conflicts.Add(other);
					}
				}
			}
			return conflicts;
		}

		private static int AssignedElementId(ElementAssignment assignment)
		{
			return assignment.type == ElementAssignmentType.KeyboardKey && assignment.keyboardKey != default(KeyCode)
				? (int)assignment.keyboardKey
				: assignment.elementIdentifierId;
		}

		private static ControllerElementType AssignedElementType(ElementAssignment assignment)
		{
			return assignment.type == ElementAssignmentType.SplitAxis ? ControllerElementType.Axis : ControllerElementType.Button;
		}

		private static AxisRange AssignedAxisRange(ElementAssignment assignment)
		{
			if (assignment.type != ElementAssignmentType.SplitAxis)
			{
				return AxisRange.Full;
			}
			return assignment.axisRange == AxisRange.Full ? AxisRange.Positive : assignment.axisRange;
		}

		private static T Parse<T>(string text) where T : struct
		{
			return (T)Enum.Parse(typeof(T), text, true);
		}
	}
}
