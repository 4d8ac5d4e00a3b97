// Stand-in for Rewired's Controller base: element values that the host sets (no devices are read), any-button checks, polling for a first press, and activity tracking.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public abstract class Controller
	{
		/// <summary>
		/// Element values are replaced, never changed in place, so a frame's observed values stay as they were.
		/// </summary>
		private Dictionary<int, bool> mButtons = new Dictionary<int, bool>();
		private Dictionary<int, bool> mObservedButtons;
		private Dictionary<int, bool> mPrevButtons;
		private Dictionary<int, float> mAxes = new Dictionary<int, float>();
		private Dictionary<int, float> mObservedAxes;
		private Dictionary<int, float> mPrevAxes;
		private int mFrame = int.MinValue;

		/// <summary>
		/// Players this controller is assigned to.
		/// </summary>
		internal readonly List<Player> mPlayers = new List<Player>();

		/// <summary>
		/// Order stamp of the last input on this controller; 0 when it never had any.
		/// </summary>
		internal long mLastActive;

		protected Controller(ControllerType type, int id, string name, string hardwareName, string hardwareIdentifier)
		{
			this.type = type;
			this.id = id;
			this.name = name;
			this.hardwareName = hardwareName ?? name;
			this.hardwareIdentifier = hardwareIdentifier ?? name;
			mObservedButtons = mPrevButtons = mButtons;
			mObservedAxes = mPrevAxes = mAxes;
		}

		public int id { get; }
		public ControllerType type { get; }
		public string name { get; }
		public string hardwareName { get; }

		/// <summary>
		/// Identifies the hardware kind; saved controller maps are keyed by it.
		/// </summary>
		public string hardwareIdentifier { get; }

		/// <summary>
		/// True while any button element is pressed.
		/// </summary>
		public bool GetAnyButton()
		{
			foreach (bool pressed in mButtons.Values)
			{
				if (pressed)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when a button is pressed now that was not pressed at the last look in an earlier frame.
		/// </summary>
		public bool GetAnyButtonDown()
		{
			Observe();
			foreach (KeyValuePair<int, bool> pair in mButtons)
			{
				if (pair.Value && !Value(mPrevButtons, pair.Key))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The lowest button element that went down this frame; success is false when none did.
		/// </summary>
		public ControllerPollingInfo PollForFirstButtonDown()
		{
			Observe();
			int elementId;
			if (FirstButtonDown(out elementId))
			{
				return new ControllerPollingInfo(this, elementId, ControllerElementType.Button, Pole.Positive);
			}
			return default(ControllerPollingInfo);
		}

		/// <summary>
		/// Like PollForFirstButtonDown, but an axis that crossed kPollAxisThreshold this frame counts too,
		/// with the pole it moved towards.
		/// </summary>
		public ControllerPollingInfo PollForFirstElementDown()
		{
			Observe();
			int elementId;
			if (FirstButtonDown(out elementId))
			{
				return new ControllerPollingInfo(this, elementId, ControllerElementType.Button, Pole.Positive);
			}

			List<int> ids = new List<int>(mAxes.Keys);
			ids.Sort();
			foreach (int axisId in ids)
			{
				float value = mAxes[axisId];
				float previous;
				mPrevAxes.TryGetValue(axisId, out previous);
				if (Mathf.Abs(value) >= kPollAxisThreshold && Mathf.Abs(previous) < kPollAxisThreshold)
				{
					return new ControllerPollingInfo(this, axisId, ControllerElementType.Axis, value > 0f ? Pole.Positive : Pole.Negative);
				}
			}
			return default(ControllerPollingInfo);
		}

		/// <summary>
		/// Sets a button element (stand-in setter for the host and tests; a keyboard's element id is the KeyCode).
		/// </summary>
		public void SetButtonValue(int elementIdentifierId, bool value)
		{
			if (GetElementType(elementIdentifierId) != ControllerElementType.Button)
			{
				Debug.LogWarning(string.Format("Rewired: {0} has no button element {1}.", name, elementIdentifierId));
				return;
			}
			if (Value(mButtons, elementIdentifierId) == value)
			{
				return;
			}

			Dictionary<int, bool> buttons = new Dictionary<int, bool>(mButtons);
			buttons[elementIdentifierId] = value;
			mButtons = buttons;
			if (value)
			{
				MarkActive();
			}
			ReInput.Changed();
		}

		internal const float kPollAxisThreshold = 0.7f;

		/// <summary>
		/// The element's type, or null when the controller has no such element.
		/// </summary>
		internal abstract ControllerElementType? GetElementType(int elementIdentifierId);

		internal abstract string GetElementName(int elementIdentifierId);

		internal bool GetButtonValue(int elementIdentifierId)
		{
			return Value(mButtons, elementIdentifierId);
		}

		internal float GetAxisValue(int elementIdentifierId)
		{
			float value;
			mAxes.TryGetValue(elementIdentifierId, out value);
			return value;
		}

		internal IEnumerable<KeyValuePair<int, bool>> ButtonValues { get { return mButtons; } }

		internal IEnumerable<KeyValuePair<int, float>> AxisValues { get { return mAxes; } }

		internal void SetAxisValueInternal(int elementIdentifierId, float value)
		{
			if (GetElementType(elementIdentifierId) != ControllerElementType.Axis)
			{
				Debug.LogWarning(string.Format("Rewired: {0} has no axis element {1}.", name, elementIdentifierId));
				return;
			}
			value = Mathf.Clamp(value, -1f, 1f);
			if (GetAxisValue(elementIdentifierId) == value)
			{
				return;
			}

			Dictionary<int, float> axes = new Dictionary<int, float>(mAxes);
			axes[elementIdentifierId] = value;
			mAxes = axes;
			if (value != 0f)
			{
				MarkActive();
			}
			ReInput.Changed();
		}

		internal void MarkActive()
		{
			mLastActive = ReInput.NextActivityStamp();
		}

		/// <summary>
		/// Drops every element value (used when the controller is removed).
		/// </summary>
		internal void ClearValues()
		{
			mButtons = new Dictionary<int, bool>();
			mAxes = new Dictionary<int, float>();
			ReInput.Changed();
		}

		/// <summary>
		/// The values seen at the last look in an earlier frame become the previous values once a new frame
		/// (UnityEngine.Time.frameCount) starts; the current values are then marked as seen. Reading an
		/// owning player's input looks too, so a press that opened a popup is not new to a poll a frame later.
		/// </summary>
		internal void Observe()
		{
			int frame = Time.frameCount;
			if (frame != mFrame)
			{
				mPrevButtons = mObservedButtons;
				mPrevAxes = mObservedAxes;
				mFrame = frame;
			}
			mObservedButtons = mButtons;
			mObservedAxes = mAxes;
		}

		private bool FirstButtonDown(out int elementId)
		{
			List<int> ids = new List<int>(mButtons.Keys);
			ids.Sort();
			foreach (int buttonId in ids)
			{
				if (mButtons[buttonId] && !Value(mPrevButtons, buttonId))
				{
					elementId = buttonId;
					return true;
				}
			}
			elementId = -1;
			return false;
		}

		private static bool Value(Dictionary<int, bool> values, int elementIdentifierId)
		{
			bool value;
			return values.TryGetValue(elementIdentifierId, out value) && value;
		}
	}

	/// <summary>
	/// A controller with axis elements as well as buttons.
	/// </summary>
	public abstract class ControllerWithAxes : Controller
	{
		protected ControllerWithAxes(ControllerType type, int id, string name, string hardwareName, string hardwareIdentifier)
			: base(type, id, name, hardwareName, hardwareIdentifier)
		{
		}

		/// <summary>
		/// Sets an axis element, clamped to -1..1 (stand-in setter for the host and tests).
		/// </summary>
		public void SetAxisValue(int elementIdentifierId, float value)
		{
			SetAxisValueInternal(elementIdentifierId, value);
		}
	}
}
