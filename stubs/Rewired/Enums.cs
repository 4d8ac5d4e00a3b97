// Stand-in for Rewired's enums (controller, element, pole, range, action and assignment kinds).
namespace Rewired
{
	public enum ControllerType
	{
		Keyboard = 0,
		Mouse = 1,
		Joystick = 2,
		Custom = 20
	}

	public enum ControllerElementType
	{
		Axis = 0,
		Button = 1
	}

	public enum Pole
	{
		Positive = 0,
		Negative = 1
	}

	public enum AxisRange
	{
		Full = 0,
		Positive = 1,
		Negative = 2
	}

	/// <summary>
	/// Only None is defined in this stub, unlike Rewired, which also has flags for the modifier
	/// keys.
	/// </summary>
	[System.Flags]
	public enum ModifierKeyFlags
	{
		None = 0
	}

	public enum InputActionType
	{
		Axis = 0,
		Button = 1
	}

	public enum InputActionEventType
	{
		ButtonJustPressed = 0,
		ButtonJustReleased = 1,
		AxisActiveOrChanged = 2
	}

	public enum ElementAssignmentType
	{
		KeyboardKey = 0,
		Button = 1,
		SplitAxis = 2
	}
}
