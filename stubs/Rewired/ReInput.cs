// Stand-in for Rewired's ReInput: always ready; holds the players, controllers and action setup, and lets the host register actions and default maps and connect or remove joysticks.
using System;
using System.Collections.Generic;

namespace Rewired
{
	/// <summary>
	/// Starts (and Reset restores) with: the "Default" category and layout, a keyboard, a mouse, the system
	/// player (keyboard and mouse) and player 0 "Player0" (keyboard, mouse and one custom controller).
	/// The host then adds actions (mapping.AddAction), default maps (mapping.AddDefaultMap), joysticks
	/// (controllers.AddJoystick) and more players (players.AddPlayer).
	/// </summary>
	public static class ReInput
	{
		/// <summary>
		/// Bumped by every change of input values, maps or assignments, so players know to recompute.
		/// </summary>
		internal static int sVersion;

		private static long sActivityStamp;

		static ReInput()
		{
			Reset();
		}

		public static PlayerHelper players { get; private set; }
		public static ControllerHelper controllers { get; private set; }
		public static MappingHelper mapping { get; private set; }

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		/// <summary>
		/// Back to the starting setup: actions, default maps, joysticks, extra players and event handlers
		/// are dropped (for tests).
		/// </summary>
		public static void Reset()
		{
			ControllerConnectedEvent = null;
			ControllerDisconnectedEvent = null;
			mapping = new MappingHelper();
			controllers = new ControllerHelper();
			players = new PlayerHelper();
			players.CreateStartingPlayers();
			Changed();
		}

		internal static void Changed()
		{
			sVersion++;
		}

		internal static long NextActivityStamp()
		{
			return ++sActivityStamp;
		}

		/// <summary>
		/// The players and the setup of actions, categories and layouts.
		/// </summary>
		public sealed class PlayerHelper
		{
			public const int kSystemPlayerId = 9999999;

			private readonly List<Player> mPlayers = new List<Player>();
			private readonly List<Player> mAllPlayers = new List<Player>();

			internal PlayerHelper()
			{
			}

			public Player SystemPlayer { get; private set; }

			/// <summary>
			/// The players, without the system player.
			/// </summary>
			public IList<Player> Players { get { return mPlayers.AsReadOnly(); } }

			/// <summary>
			/// The system player, then the others.
			/// </summary>
			public IList<Player> AllPlayers { get { return mAllPlayers.AsReadOnly(); } }

			/// <summary>
			/// The player with this id (kSystemPlayerId for the system player), or null.
			/// </summary>
			public Player GetPlayer(int playerId)
			{
				return mAllPlayers.Find(p => p.id == playerId);
			}

			public Player GetPlayer(string playerName)
			{
				return mAllPlayers.Find(p => p.name == playerName);
			}

			/// <summary>
			/// Adds a player with the next id and its own custom controller (host side); the name defaults to
			/// "Player" and the id. Keyboard and mouse are not assigned (set hasKeyboard/hasMouse).
			/// </summary>
			public Player AddPlayer(string playerName = null)
			{
				int playerId = mPlayers.Count;
				Player player = new Player(playerId, playerName ?? "Player" + playerId);
				mPlayers.Add(player);
				mAllPlayers.Add(player);
				player.controllers.AddController(controllers.CreateCustomController(), false);
				Changed();
				return player;
			}

			internal void CreateStartingPlayers()
			{
				SystemPlayer = new Player(kSystemPlayerId, "SystemPlayer");
				mAllPlayers.Add(SystemPlayer);
				SystemPlayer.controllers.hasKeyboard = true;
				SystemPlayer.controllers.hasMouse = true;

				Player player = AddPlayer();
				player.controllers.hasKeyboard = true;
				player.controllers.hasMouse = true;
			}
		}

		/// <summary>
		/// Every connected controller; joysticks are connected and removed by the host.
		/// </summary>
		public sealed class ControllerHelper
		{
			private readonly List<Joystick> mJoysticks = new List<Joystick>();
			private readonly List<CustomController> mCustomControllers = new List<CustomController>();
			private int mNextJoystickId;

			internal ControllerHelper()
			{
				Keyboard = new Keyboard();
				Mouse = new Mouse();
			}

			public Keyboard Keyboard { get; }
			public Mouse Mouse { get; }
			public IList<Joystick> Joysticks { get { return mJoysticks.AsReadOnly(); } }
			public int joystickCount { get { return mJoysticks.Count; } }
			public IList<CustomController> CustomControllers { get { return mCustomControllers.AsReadOnly(); } }

			/// <summary>
			/// Keyboard, mouse, joysticks, then custom controllers.
			/// </summary>
			public IList<Controller> Controllers
			{
				get
				{
					List<Controller> all = new List<Controller>();
					all.Add(Keyboard);
					all.Add(Mouse);
					all.AddRange(mJoysticks.ToArray());
					all.AddRange(mCustomControllers.ToArray());
					return all.AsReadOnly();
				}
			}

			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				foreach (Controller controller in Controllers)
				{
					if (controller.type == controllerType && controller.id == controllerId)
					{
						return controller;
					}
				}
				return null;
			}

			/// <summary>
			/// The controller that had input most recently; null when none had any yet.
			/// </summary>
			public Controller GetLastActiveController()
			{
				Controller last = null;
				foreach (Controller controller in Controllers)
				{
					if (controller.mLastActive > 0 && (last == null || controller.mLastActive > last.mLastActive))
					{
						last = controller;
					}
				}
				return last;
			}

			/// <summary>
			/// Connects a joystick (host side): it gets the next joystick id, is assigned to the first player
			/// (not the system player) that has no joystick yet, gets that player's default joystick maps, and
			/// then ControllerConnectedEvent fires. Without element names it has the axes and buttons of a
			/// common gamepad; the hardware identifier defaults to the Guid's text.
			/// </summary>
			public Joystick AddJoystick(string name, Guid hardwareTypeGuid, bool supportsVibration = true, string hardwareIdentifier = null,
				string[] axisNames = null, string[] buttonNames = null)
			{
				Joystick joystick = new Joystick(mNextJoystickId++, name, hardwareTypeGuid, supportsVibration, hardwareIdentifier, axisNames, buttonNames);
				mJoysticks.Add(joystick);
				foreach (Player player in players.Players)
				{
					if (player.controllers.joystickCount == 0)
					{
						player.controllers.AddController(joystick, false);
						break;
					}
				}
				Changed();

				Action<ControllerStatusChangedEventArgs> handler = ControllerConnectedEvent;
				if (handler != null)
				{
					handler(new ControllerStatusChangedEventArgs(joystick));
				}
				return joystick;
			}

			/// <summary>
			/// Disconnects a joystick (host side): every player loses it and its maps, then
			/// ControllerDisconnectedEvent fires. False when it was not connected.
			/// </summary>
			public bool RemoveJoystick(Joystick joystick)
			{
				if (joystick == null || !mJoysticks.Remove(joystick))
				{
					return false;
				}
				foreach (Player player in new List<Player>(joystick.mPlayers))
				{
					player.controllers.RemoveController(joystick);
				}
				joystick.ClearValues();
				Changed();

				Action<ControllerStatusChangedEventArgs> handler = ControllerDisconnectedEvent;
				if (handler != null)
				{
					handler(new ControllerStatusChangedEventArgs(joystick));
				}
				return true;
			}

			internal CustomController CreateCustomController()
			{
				CustomController controller = new CustomController(mCustomControllers.Count);
				mCustomControllers.Add(controller);
				return controller;
			}
		}

		/// <summary>
		/// The actions, their categories (shared with controller maps), layouts and default maps.
		/// </summary>
		public sealed class MappingHelper
		{
			private readonly List<InputAction> mActions = new List<InputAction>();
			private readonly List<InputCategory> mCategories = new List<InputCategory>();
			private readonly List<string> mLayouts = new List<string>();
			private readonly List<ControllerMap> mDefaultMaps = new List<ControllerMap>();

			internal MappingHelper()
			{
				AddCategory("Default");
				mLayouts.Add("Default");
			}

			/// <summary>
			/// In the order they were added.
			/// </summary>
			public IList<InputAction> Actions { get { return mActions.AsReadOnly(); } }

			public InputAction GetAction(int actionId)
			{
				return mActions.Find(a => a.id == actionId);
			}

			public InputAction GetAction(string actionName)
			{
				return mActions.Find(a => a.name == actionName);
			}

			public InputCategory GetActionCategory(string categoryName)
			{
				return mCategories.Find(c => c.name == categoryName);
			}

			/// <summary>
			/// The category's actions, in the order they were added when sort is true, by id when it is
			/// false; empty for an unknown category.
			/// </summary>
			public IEnumerable<InputAction> ActionsInCategory(string categoryName, bool sort)
			{
				InputCategory category = GetActionCategory(categoryName);
				List<InputAction> actions = category != null ? mActions.FindAll(a => a.categoryId == category.id) : new List<InputAction>();
				if (!sort)
				{
					actions.Sort((a, b) => a.id.CompareTo(b.id));
				}
				return actions;
			}

			/// <summary>
			/// Adds a category (host side), or changes whether an existing one is user-assignable. Maps of
			/// user-assignable categories are checked against each other for element conflicts.
			/// </summary>
			public InputCategory AddCategory(string categoryName, bool userAssignable = true)
			{
				InputCategory category = GetActionCategory(categoryName);
				if (category == null)
				{
					category = new InputCategory(mCategories.Count, categoryName, userAssignable);
					mCategories.Add(category);
				}
				else
				{
					category.userAssignable = userAssignable;
				}
				return category;
			}

			/// <summary>
			/// Adds an action (host side), making its category if needed. Descriptive names default to the
			/// name. Throws when the id or name is taken.
			/// </summary>
			public InputAction AddAction(int actionId, string actionName, string categoryName, InputActionType type, bool userAssignable = true,
				string descriptiveName = null, string positiveDescriptiveName = null, string negativeDescriptiveName = null)
			{
				if (GetAction(actionId) != null)
				{
					throw new ArgumentException("Rewired: action id " + actionId + " is already used.");
				}
				if (string.IsNullOrEmpty(actionName) || GetAction(actionName) != null)
				{
					throw new ArgumentException("Rewired: the action name '" + actionName + "' is empty or already used.");
				}

				InputAction action = new InputAction(actionId, actionName, type, CategoryFor(categoryName).id, userAssignable,
					descriptiveName, positiveDescriptiveName, negativeDescriptiveName);
				mActions.Add(action);
				Changed();
				return action;
			}

			/// <summary>
			/// Keeps a copy of the map as the default for its controller type, category and layout (host
			/// side), replacing an earlier one. Players get copies with each controller assigned later, with
			/// LoadDefaultMaps, and now for assigned controllers that lack a map of that category and layout.
			/// </summary>
			public void AddDefaultMap(ControllerMap map)
			{
				ControllerMap template = map.Clone();
				mDefaultMaps.RemoveAll(m => m.controllerType == template.controllerType && m.categoryId == template.categoryId && m.layoutId == template.layoutId);
				mDefaultMaps.Add(template);

				foreach (Player player in players.AllPlayers)
				{
					foreach (Controller controller in new List<Controller>(player.controllers.mControllers))
					{
						if (controller.type != template.controllerType)
						{
							continue;
						}
						bool hasMap = false;
						foreach (ControllerMap existing in player.controllers.maps.GetMaps(controller))
						{
							hasMap |= existing.categoryId == template.categoryId && existing.layoutId == template.layoutId;
						}
						if (!hasMap)
						{
							player.controllers.maps.AddMap(controller, template.Clone());
						}
					}
				}
			}

			internal IEnumerable<ControllerMap> DefaultMaps(ControllerType controllerType)
			{
				return mDefaultMaps.FindAll(m => m.controllerType == controllerType);
			}

			internal InputCategory GetCategory(int categoryId)
			{
				return categoryId >= 0 && categoryId < mCategories.Count ? mCategories[categoryId] : null;
			}

			/// <summary>
			/// The category with this name, added (user-assignable) when missing.
			/// </summary>
			internal InputCategory CategoryFor(string categoryName)
			{
				return GetActionCategory(categoryName) ?? AddCategory(categoryName);
			}

			internal int FindLayoutId(string layoutName)
			{
				return mLayouts.IndexOf(layoutName);
			}

			/// <summary>
			/// The layout's id, added when missing.
			/// </summary>
			internal int LayoutId(string layoutName)
			{
				int layoutId = mLayouts.IndexOf(layoutName);
				if (layoutId < 0)
				{
					layoutId = mLayouts.Count;
					mLayouts.Add(layoutName);
				}
				return layoutId;
			}

			internal string LayoutName(int layoutId)
			{
				return layoutId >= 0 && layoutId < mLayouts.Count ? mLayouts[layoutId] : null;
			}
		}
	}
}
