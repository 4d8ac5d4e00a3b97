// Stand-in for Rewired's Joystick: a connected pad added by the host (ReInput.controllers.AddJoystick); axes come first, then buttons; vibration is kept, not felt.
using System;

namespace Rewired
{
	public sealed class Joystick : ControllerWithAxes
	{
		/// <summary>
		/// Element names of a common gamepad, used when the host gives none.
		/// </summary>
		internal static readonly string[] kDefaultAxisNames = new string[]
		{
			"Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger"
		};

		internal static readonly string[] kDefaultButtonNames = new string[]
		{
			"A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start",
			"Left Stick Button", "Right Stick Button", "D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left"
		};

		private readonly string[] mAxisNames;
		private readonly string[] mButtonNames;
		private float mLeftMotor;
		private float mRightMotor;

		internal Joystick(int id, string name, Guid hardwareTypeGuid, bool supportsVibration, string hardwareIdentifier,
			string[] axisNames, string[] buttonNames)
			: base(ControllerType.Joystick, id, name, name, hardwareIdentifier ?? hardwareTypeGuid.ToString())
		{
			this.hardwareTypeGuid = hardwareTypeGuid;
			this.supportsVibration = supportsVibration;
			mAxisNames = axisNames ?? kDefaultAxisNames;
			mButtonNames = buttonNames ?? kDefaultButtonNames;
		}

		public Guid hardwareTypeGuid { get; }
		public bool supportsVibration { get; }

		/// <summary>
		/// Keeps the motor levels (0..1); nothing vibrates here.
		/// </summary>
		public void SetVibration(float leftMotorLevel, float rightMotorLevel)
		{
			if (!supportsVibration)
			{
				return;
			}
			mLeftMotor = Clamp01(leftMotorLevel);
			mRightMotor = Clamp01(rightMotorLevel);
		}

		/// <summary>
		/// Element types here come from position alone, axes first, unlike Rewired, where a
		/// joystick's elements come from its hardware definition: with the default names, ids 0-5
		/// are axes, 6-19 are buttons (6 is "A"), and anything else gives null.
		/// </summary>
		internal override ControllerElementType? GetElementType(int elementIdentifierId)
		{
			if (elementIdentifierId < 0 || elementIdentifierId >= mAxisNames.Length + mButtonNames.Length)
			{
				return null;
			}
			return elementIdentifierId < mAxisNames.Length ? ControllerElementType.Axis : ControllerElementType.Button;
		}

		internal override string GetElementName(int elementIdentifierId)
		{
			ControllerElementType? elementType = GetElementType(elementIdentifierId);
			if (elementType == null)
			{
				return "Element " + elementIdentifierId;
			}
			return elementType == ControllerElementType.Axis ? mAxisNames[elementIdentifierId] : mButtonNames[elementIdentifierId - mAxisNames.Length];
		}

		private static float Clamp01(float value)
		{
			return value < 0f ? 0f : value > 1f ? 1f : value;
		}
	}
}
