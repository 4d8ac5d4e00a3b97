// Stand-in for Rewired's ElementAssignment: what to bind (element, range, key, action, pole) when a map element is created or replaced.
using UnityEngine;

namespace Rewired
{
	public struct ElementAssignment
	{
		public ElementAssignmentType type;
		public int elementIdentifierId;
		public AxisRange axisRange;
		public KeyCode keyboardKey;
		public ModifierKeyFlags modifierKeyFlags;
		public int actionId;
		public Pole axisContribution;
		public bool invert;

		/// <summary>
		/// The element map to replace, or -1.
		/// </summary>
		public int elementMapId;

		public static ElementAssignment CompleteAssignment(ElementAssignmentType type, int elementIdentifierId, AxisRange axisRange,
			KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert)
		{
			return CompleteAssignment(type, elementIdentifierId, axisRange, keyboardKey, modifierKeyFlags, actionId, axisContribution, invert, -1);
		}

		public static ElementAssignment CompleteAssignment(ElementAssignmentType type, int elementIdentifierId, AxisRange axisRange,
			KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert, int elementMapId)
		{
			ElementAssignment assignment;
			assignment.type = type;
			assignment.elementIdentifierId = elementIdentifierId;
			assignment.axisRange = axisRange;
			assignment.keyboardKey = keyboardKey;
			assignment.modifierKeyFlags = modifierKeyFlags;
			assignment.actionId = actionId;
			assignment.axisContribution = axisContribution;
			assignment.invert = invert;
			assignment.elementMapId = elementMapId;
			return assignment;
		}
	}
}
