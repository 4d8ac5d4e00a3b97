// Stand-in for Rewired's Player: action values made from values the host sets directly and from its controllers' elements through its maps; Down/Up/Prev compare with the previous frame (UnityEngine.Time.frameCount).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public partial class Player
	{
		/// <summary>
		/// A contribution of at least this much presses an action's positive button (at most minus this, its
		/// negative button).
		/// </summary>
		private const float kButtonThreshold = 0.5f;

		private sealed class ActionValue
		{
			public bool positive;
			public bool negative;
			public float axis;
		}

		private static readonly ActionValue kNoValue = new ActionValue();
		private static readonly HashSet<string> sUnknownNames = new HashSet<string>();

		private readonly Dictionary<int, bool> mButtons = new Dictionary<int, bool>();
		private readonly Dictionary<int, bool> mNegativeButtons = new Dictionary<int, bool>();
		private readonly Dictionary<int, float> mAxes = new Dictionary<int, float>();

		/// <summary>
		/// mCurrent is rebuilt whenever any input changed (ReInput's version), never changed in place;
		/// mObserved is the last one looked at, and becomes mPrevious when a new frame starts.
		/// </summary>
		private Dictionary<int, ActionValue> mCurrent = new Dictionary<int, ActionValue>();
		private Dictionary<int, ActionValue> mObserved;
		private Dictionary<int, ActionValue> mPrevious;
		private int mCurrentVersion = -1;
		private int mFrame = int.MinValue;
		private bool mIsPlaying = true;

		internal Player(int id, string name)
		{
			this.id = id;
			this.name = name;
			mObserved = mPrevious = mCurrent;
			controllers = new ControllerHelper(this);
		}

		public int id { get; }
		public string name { get; }

		/// <summary>
		/// A player that is not playing gets no input.
		/// </summary>
		public bool isPlaying
		{
			get { return mIsPlaying; }
			set
			{
				if (mIsPlaying != value)
				{
					mIsPlaying = value;
					ReInput.Changed();
				}
			}
		}

		public ControllerHelper controllers { get; }

		public bool GetButton(int actionId) { return Current(actionId).positive; }
		public bool GetButton(string actionName) { return GetButton(ActionId(actionName)); }
		public bool GetButtonDown(int actionId) { return Current(actionId).positive && !Previous(actionId).positive; }
		public bool GetButtonDown(string actionName) { return GetButtonDown(ActionId(actionName)); }
		public bool GetButtonUp(int actionId) { return !Current(actionId).positive && Previous(actionId).positive; }
		public bool GetButtonPrev(int actionId) { return Previous(actionId).positive; }
		public bool GetNegativeButton(int actionId) { return Current(actionId).negative; }
		public bool GetNegativeButtonPrev(int actionId) { return Previous(actionId).negative; }
		public float GetAxis(int actionId) { return Current(actionId).axis; }
		public float GetAxisPrev(int actionId) { return Previous(actionId).axis; }
		public float GetAxisDelta(int actionId) { return Current(actionId).axis - Previous(actionId).axis; }

		/// <summary>
		/// Copies of the player's controller maps (custom controllers have none), with each controller's
		/// hardware identifier; with userAssignableMapsOnly, only maps of user-assignable categories.
		/// </summary>
		public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
		{
			List<ControllerMapSaveData> maps = new List<ControllerMapSaveData>();
			foreach (Controller controller in controllers.mControllers)
			{
				foreach (ControllerMap map in controllers.maps.GetMaps(controller))
				{
					InputCategory category = ReInput.mapping.GetCategory(map.categoryId);
					if (userAssignableMapsOnly && (category == null || !category.userAssignable))
					{
						continue;
					}
					maps.Add(new ControllerMapSaveData(controller, map.Clone()));
				}
			}
			return new PlayerSaveData(maps);
		}

		/// <summary>
		/// Holds the action's positive button (stand-in setter for the host and tests).
		/// </summary>
		public void SetButton(int actionId, bool pressed)
		{
			Set(mButtons, actionId, pressed);
		}

		public void SetButton(string actionName, bool pressed)
		{
			int actionId = ActionId(actionName);
			if (actionId >= 0)
			{
				SetButton(actionId, pressed);
			}
		}

		/// <summary>
		/// Holds the action's negative button (stand-in setter for the host and tests).
		/// </summary>
		public void SetNegativeButton(int actionId, bool pressed)
		{
			Set(mNegativeButtons, actionId, pressed);
		}

		/// <summary>
		/// Sets an axis value (-1..1) for the action (stand-in setter for the host and tests).
		/// </summary>
		public void SetAxis(int actionId, float value)
		{
			value = Mathf.Clamp(value, -1f, 1f);
			float old;
			mAxes.TryGetValue(actionId, out old);
			if (old != value)
			{
				mAxes[actionId] = value;
				ReInput.Changed();
			}
		}

		public void SetAxis(string actionName, float value)
		{
			int actionId = ActionId(actionName);
			if (actionId >= 0)
			{
				SetAxis(actionId, value);
			}
		}

		/// <summary>
		/// Releases every button and axis set with SetButton, SetNegativeButton or SetAxis.
		/// </summary>
		public void ClearValues()
		{
			mButtons.Clear();
			mNegativeButtons.Clear();
			mAxes.Clear();
			ReInput.Changed();
		}

		private static void Set(Dictionary<int, bool> values, int actionId, bool pressed)
		{
			bool old;
			values.TryGetValue(actionId, out old);
			if (old != pressed)
			{
				values[actionId] = pressed;
				ReInput.Changed();
			}
		}

		/// <summary>
		/// -1 (with one warning per name) when no action has this name, as Rewired reports a missing action.
		/// </summary>
		private static int ActionId(string actionName)
		{
			InputAction action = ReInput.mapping.GetAction(actionName);
			if (action == null)
			{
				if (sUnknownNames.Add(actionName ?? string.Empty))
				{
					Debug.LogWarning(string.Format("Rewired: no action is named '{0}'.", actionName));
				}
				return -1;
			}
			return action.id;
		}

		private ActionValue Current(int actionId)
		{
			Look();
			ActionValue value;
			return mCurrent.TryGetValue(actionId, out value) ? value : kNoValue;
		}

		private ActionValue Previous(int actionId)
		{
			Look();
			ActionValue value;
			return mPrevious.TryGetValue(actionId, out value) ? value : kNoValue;
		}

		private void Look()
		{
			int frame = Time.frameCount;
			if (frame != mFrame)
			{
				mPrevious = mObserved;
				mFrame = frame;
			}
			if (mCurrentVersion != ReInput.sVersion)
			{
				mCurrent = Evaluate();
				mCurrentVersion = ReInput.sVersion;
			}
			mObserved = mCurrent;
			foreach (Controller controller in controllers.mControllers)
			{
				controller.Observe();
			}
		}

		/// <summary>
		/// Sums every source per action: directly set values, each enabled map's bindings on its controller,
		/// and custom controller elements named after actions. Axes are clamped to -1..1.
		/// </summary>
		private Dictionary<int, ActionValue> Evaluate()
		{
			Dictionary<int, ActionValue> values = new Dictionary<int, ActionValue>();
			if (!mIsPlaying)
			{
				return values;
			}

			foreach (KeyValuePair<int, bool> pair in mButtons)
			{
				if (pair.Value)
				{
					Add(values, pair.Key, 1f);
				}
			}
			foreach (KeyValuePair<int, bool> pair in mNegativeButtons)
			{
				if (pair.Value)
				{
					Add(values, pair.Key, -1f);
				}
			}
			foreach (KeyValuePair<int, float> pair in mAxes)
			{
				Add(values, pair.Key, pair.Value);
			}

			foreach (ControllerMap map in controllers.maps.mMaps)
			{
				if (map.enabled && map.mController != null)
				{
					foreach (ActionElementMap elementMap in map.ElementMaps)
					{
						Add(values, elementMap.actionId, elementMap.Contribution(map.mController));
					}
				}
			}

			foreach (Controller controller in controllers.mControllers)
			{
				if (controller.type != ControllerType.Custom)
				{
					continue;
				}
				foreach (KeyValuePair<int, bool> pair in controller.ButtonValues)
				{
					InputAction action = ReInput.mapping.GetAction(controller.GetElementName(pair.Key));
					if (pair.Value && action != null)
					{
						Add(values, action.id, 1f);
					}
				}
				foreach (KeyValuePair<int, float> pair in controller.AxisValues)
				{
					InputAction action = ReInput.mapping.GetAction(controller.GetElementName(pair.Key));
					if (action != null)
					{
						Add(values, action.id, pair.Value);
					}
				}
			}

			foreach (ActionValue value in values.Values)
			{
				value.axis = Mathf.Clamp(value.axis, -1f, 1f);
			}
			return values;
		}

		private static void Add(Dictionary<int, ActionValue> values, int actionId, float contribution)
		{
			if (contribution == 0f)
			{
				return;
			}

			ActionValue value;
			if (!values.TryGetValue(actionId, out value))
			{
				value = new ActionValue();
				values.Add(actionId, value);
			}
			value.axis += contribution;
			if (contribution >= kButtonThreshold)
			{
				value.positive = true;
			}
			if (contribution <= -kButtonThreshold)
			{
				value.negative = true;
			}
		}
	}
}
