// Stand-in for Rewired's Player.ControllerHelper and its MapHelper: the controllers assigned to a player and the player's maps for them.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public partial class Player
	{
		public sealed class ControllerHelper
		{
			private readonly Player mPlayer;

			internal readonly List<Controller> mControllers = new List<Controller>();

			internal ControllerHelper(Player player)
			{
				mPlayer = player;
				maps = new MapHelper(player);
			}

			public MapHelper maps { get; }

			/// <summary>
			/// Setting it assigns or removes the keyboard.
			/// </summary>
			public bool hasKeyboard
			{
				get { return mControllers.Contains(ReInput.controllers.Keyboard); }
				set { Assign(ReInput.controllers.Keyboard, value); }
			}

			/// <summary>
			/// Setting it assigns or removes the mouse.
			/// </summary>
			public bool hasMouse
			{
				get { return mControllers.Contains(ReInput.controllers.Mouse); }
				set { Assign(ReInput.controllers.Mouse, value); }
			}

			/// <summary>
			/// Null when the keyboard is not assigned to this player.
			/// </summary>
			public Keyboard Keyboard { get { return hasKeyboard ? ReInput.controllers.Keyboard : null; } }

			/// <summary>
			/// Null when the mouse is not assigned to this player.
			/// </summary>
			public Mouse Mouse { get { return hasMouse ? ReInput.controllers.Mouse : null; } }

			public IList<Joystick> Joysticks { get { return OfType<Joystick>(); } }
			public int joystickCount { get { return Joysticks.Count; } }
			public IList<CustomController> CustomControllers { get { return OfType<CustomController>(); } }

			public bool ContainsController(Controller controller)
			{
				return controller != null && mControllers.Contains(controller);
			}

			public bool ContainsController(ControllerType controllerType, int controllerId)
			{
				return GetController(controllerType, controllerId) != null;
			}

			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				return mControllers.Find(c => c.type == controllerType && c.id == controllerId);
			}

			/// <summary>
			/// The assigned controller that had input most recently; null when none had any yet.
			/// </summary>
			public Controller GetLastActiveController()
			{
				Controller last = null;
				foreach (Controller controller in mControllers)
				{
					if (controller.mLastActive > 0 && (last == null || controller.mLastActive > last.mLastActive))
					{
						last = controller;
					}
				}
				return last;
			}

			/// <summary>
			/// Assigns a controller and gives the player copies of the default maps for its type; with
			/// removeFromOtherPlayers, other players lose it first.
			/// </summary>
			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if (controller == null || mControllers.Contains(controller))
				{
					return;
				}
				if (removeFromOtherPlayers)
				{
					foreach (Player other in new List<Player>(controller.mPlayers))
					{
						other.controllers.RemoveController(controller);
					}
				}

				mControllers.Add(controller);
				controller.mPlayers.Add(mPlayer);
				maps.LoadDefaultMaps(controller);
				ReInput.Changed();
			}

			/// <summary>
			/// Unassigns a controller; the player's maps for it go with it.
			/// </summary>
			public bool RemoveController(Controller controller)
			{
				if (controller == null || !mControllers.Contains(controller))
				{
					return false;
				}
				maps.RemoveMaps(controller);
				mControllers.Remove(controller);
				controller.mPlayers.Remove(mPlayer);
				ReInput.Changed();
				return true;
			}

			private void Assign(Controller controller, bool assigned)
			{
				if (assigned)
				{
					AddController(controller, false);
				}
				else
				{
					RemoveController(controller);
				}
			}

			private IList<T> OfType<T>() where T : Controller
			{
				List<T> list = new List<T>();
				foreach (Controller controller in mControllers)
				{
					T typed = controller as T;
					if (typed != null)
					{
						list.Add(typed);
					}
				}
				return list.AsReadOnly();
			}

			public sealed class MapHelper
			{
				private readonly Player mPlayer;

				internal readonly List<ControllerMap> mMaps = new List<ControllerMap>();

				internal MapHelper(Player player)
				{
					mPlayer = player;
				}

				/// <summary>
				/// The player's map for that controller, category and layout, or null.
				/// </summary>
				public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
				{
					InputCategory category = ReInput.mapping.GetActionCategory(categoryName);
					int layoutId = ReInput.mapping.FindLayoutId(layoutName);
					if (category == null || layoutId < 0)
					{
						return null;
					}
					return mMaps.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == category.id && m.layoutId == layoutId);
				}

				public IEnumerable<ControllerMap> GetMaps(Controller controller)
				{
					return mMaps.FindAll(m => m.mController == controller);
				}

				public IEnumerable<ControllerMap> GetMaps(ControllerType controllerType, int controllerId)
				{
					return mMaps.FindAll(m => m.controllerType == controllerType && m.controllerId == controllerId);
				}

				public IEnumerable<ControllerMap> GetAllMaps()
				{
					return mMaps.ToArray();
				}

				public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType)
				{
					return mMaps.FindAll(m => m.controllerType == controllerType);
				}

				/// <summary>
				/// The first button binding of the action in the player's maps for the controller.
				/// </summary>
				public ActionElementMap GetFirstButtonMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
				{
					foreach (ControllerMap map in mMaps)
					{
						if (map.mController != controller || (skipDisabledMaps && !map.enabled))
						{
							continue;
						}
						foreach (ActionElementMap elementMap in map.ElementMaps)
						{
							if (elementMap.actionId == actionId && elementMap.elementType == ControllerElementType.Button)
							{
								return elementMap;
							}
						}
					}
					return null;
				}

				/// <summary>
				/// Adds the map for a controller assigned to this player, replacing its map of the same category
				/// and layout. A map that already belongs elsewhere is copied.
				/// </summary>
				public void AddMap(Controller controller, ControllerMap map)
				{
					if (controller == null || map == null)
					{
						return;
					}
					if (!mPlayer.controllers.ContainsController(controller))
					{
						Debug.LogError(string.Format("Rewired: {0} is not assigned to {1}; the map was not added.", controller.name, mPlayer.name));
						return;
					}
					if (map.controllerType != controller.type)
					{
						Debug.LogError(string.Format("Rewired: a {0} map cannot be added to {1}.", map.controllerType, controller.name));
						return;
					}
					if (map.mPlayer != null || map.mController != null)
					{
						map = map.Clone();
					}

					ControllerMap old = mMaps.Find(m => m.mController == controller && m.categoryId == map.categoryId && m.layoutId == map.layoutId);
					if (old != null)
					{
						Detach(old);
					}

					map.mPlayer = mPlayer;
					map.mController = controller;
					mMaps.Add(map);
					ReInput.Changed();
				}

				/// <summary>
				/// Replaces the player's maps for every assigned controller of this type with copies of the
				/// default maps.
				/// </summary>
				public void LoadDefaultMaps(ControllerType controllerType)
				{
					foreach (Controller controller in new List<Controller>(mPlayer.controllers.mControllers))
					{
						if (controller.type == controllerType)
						{
							LoadDefaultMaps(controller);
						}
					}
				}

				internal void LoadDefaultMaps(Controller controller)
				{
					RemoveMaps(controller);
					foreach (ControllerMap template in ReInput.mapping.DefaultMaps(controller.type))
					{
						AddMap(controller, template.Clone());
					}
				}

				internal void RemoveMaps(Controller controller)
				{
					foreach (ControllerMap map in mMaps.FindAll(m => m.mController == controller))
					{
						Detach(map);
					}
				}

				private void Detach(ControllerMap map)
				{
					mMaps.Remove(map);
					map.mPlayer = null;
					map.mController = null;
					ReInput.Changed();
				}
			}
		}
	}
}
