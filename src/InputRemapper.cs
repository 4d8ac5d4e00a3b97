/*
 * Builds the controller-remapping screen on top of Rewired. PopulateControllers makes one toggle
 * per device group: keyboard and mouse share the template toggle, and each joystick gets its own.
 * mControllerMap links each toggle to its controllers. SelectController rebuilds the rows for the
 * chosen group, filling each row with existing bindings first and then empty slots. Clicking a
 * slot either opens a capture popup, with OnInputPopupClosed writing the captured binding and
 * blanking conflicting slots, or deletes the binding on a right click. Shutdown writes every map
 * to GameData as XML. The navigation methods work out neighbours from the flattened order of the
 * rows.
 */
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UGUI = UnityEngine.UI;

namespace Landetor
{
	public class InputRemapper : MonoBehaviour
	{
		[SerializeField] private UIButtonGroup m_controllerButtonGroup;
		[SerializeField] private UIButton m_controllerTemplate;
		[SerializeField] private LayoutGroup m_actionLayout;
		[SerializeField] private InputActionItem m_actionTemplate;
		[SerializeField] private GameObject m_textContainer;
		[SerializeField] private InputPopup m_keyPopupPrefab;
		[SerializeField] private InputPopup m_buttonPopupPrefab;
		[SerializeField] private GameObject m_deadzoneContainer;
		[SerializeField] private UISlider m_deadzoneSlider;
		[SerializeField] private UIButton m_defaultsButton;
		[SerializeField] private UIButton m_okButton;

		/// <summary>
		/// The order of this array sets the order of the rows, and each name is also used as the
		/// map category in lookups.
		/// </summary>
		private static readonly string[] kCategories = new string[]{ "Default", "Interact", "System" };
		
		private List<InputActionItem> mInputActionItems = new List<InputActionItem>();
		private Dictionary<UIButton, List<Controller>> mControllerMap = new Dictionary<UIButton, List<Controller>>();
		private InputPopup mPopup;
		private InputButton mSelectedButton;
		private InputActionItem mSelectedActionItem;
		private UIButton mSelectedControllerToggle;
		private SimulationPlayer mPlayer;

		/// <summary>
		/// Both properties assume at least one row that holds at least one button, and they throw
		/// on an empty list.
		/// </summary>
		public Selectable FirstInputButton { get { return mInputActionItems[0].Buttons[0]; } }
		public Selectable LastInputButton { get
			{
				InputActionItem actionItem = mInputActionItems[mInputActionItems.Count - 1];
				return actionItem.Buttons[actionItem.Buttons.Count - 1];
			}
		}

		public void Initialize(SimulationPlayer player)
		{
			mPlayer = player;

			m_actionTemplate.gameObject.SetActive(false);
			m_deadzoneSlider.value = GameData.Instance.Deadzone;
			m_deadzoneSlider.onValueChanged.AddListener(OnDeadzoneChanged);
			Game.Instance.InputSystem.ControllerChagedEvent += PopulateControllers;
			PopulateControllers();
		}

		public void Shutdown()
		{
			// Stored maps are cleared before they are re-added, so GameData ends up with exactly
			// one XML entry per saved controller map, keyed by hardware identifier.
			PlayerSaveData saveData = mPlayer.Input.GetSaveData(true);
			GameData.Instance.ClearControllerMaps();
			foreach (ControllerMapSaveData controllerMapSaveData in saveData.AllControllerMapSaveData)
			{
				GameData.Instance.AddControllerMap(controllerMapSaveData.controllerHardwareIdentifier, controllerMapSaveData.map.ToXmlString());
			}
			Game.Instance.InputSystem.ControllerChagedEvent -= PopulateControllers;
			mPlayer.FireEvent(new PlayerEvent.ChangesController(mPlayer));
		}

		public void SelectController(UIButton button)
		{
			// Decided before the rebuild, because the InputButtons that might hold focus are about
			// to be destroyed.
			bool needsDefaultSelected = EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject.GetComponent<InputButton>() != null;

			mSelectedControllerToggle = button;
			mInputActionItems.Clear();
			m_actionLayout.transform.ClearChildren();
			if (mControllerMap.TryGetValue(button, out List<Controller> controllers))
			{
				// Only the keyboard-and-mouse group has more than one controller.
				m_textContainer.SetActive(controllers.Count > 1);
				m_deadzoneContainer.SetActive(false);

				// The deadzone slider is shown if any controller in the group is a joystick.
				foreach (Controller controller in controllers)
				{
					if (controller is Joystick)
					{
						m_deadzoneContainer.SetActive(true);
						break;
					}
				}

				foreach (string category in kCategories)
				{
					IEnumerable<InputAction> inputActions = ReInput.mapping.ActionsInCategory(category, true);

					foreach (InputAction inputAction in inputActions)
					{
						if (inputAction.userAssignable)
						{
							// The button cap equals the controller count. Existing bindings are
							// added first and empty slots last, so empty slots only fill leftover
							// room. Example for {Mouse, Keyboard} with one keyboard binding K:
							// slot 1 is K, slot 2 is an empty mouse slot, and the keyboard's empty
							// slot is dropped because the row is full.
							AddActionItem(inputAction, Pole.Positive, category, controllers.Count);
							if (inputAction.type == InputActionType.Axis)
							{
								AddActionItem(inputAction, Pole.Negative, category, controllers.Count);
							}

							foreach (Controller controller in controllers)
							{
								// Maps are looked up by controller type, id, category and the
								// "Default" layout. A controller without such a map contributes no
								// bindings.
								ControllerMap controllerMap = mPlayer.Input.controllers.maps.GetMap(controller.type, controller.id, category, "Default");

								if (controllerMap != null)
								{
									foreach (ActionElementMap actionElementMap in controllerMap.ElementMapsWithAction(inputAction.id))
									{
										// The binding's axis contribution decides whether it goes
										// into the positive row or the negative row.
										AddActionElementMap(inputAction, actionElementMap, controller, actionElementMap.axisContribution);
									}
								}
							}

							for (int index = 0; index < controllers.Count; ++index)
							{
								AddActionElementMap(inputAction, null, controllers[index], Pole.Positive);
								if (inputAction.type == InputActionType.Axis)
								{
									AddActionElementMap(inputAction, null, controllers[index], Pole.Negative);
								}
							}
						}
					}
				}
			}

			if (needsDefaultSelected)
			{
				EventSystem.current.SetSelectedGameObject(FirstInputButton.gameObject);
			}
		}

		public void OnPointerClick(BaseEventData data)
		{
			PointerEventData pointerData = data as PointerEventData;
			// The pressed object must carry an InputButton. The button and its row are stored for
			// OnInputPopupClosed to use.
			mSelectedButton = pointerData.pointerPress.GetComponent<InputButton>();
			mSelectedActionItem = mSelectedButton.GetComponentInParent<InputActionItem>();

			if (pointerData.button == PointerEventData.InputButton.Left)
			{
				if (mControllerMap.TryGetValue(mSelectedControllerToggle, out List<Controller> controllers))
				{
					// The key-capture popup is used whenever the group contains the keyboard, and
					// the group's controllers are passed as popup data.
					bool isKeyboard = controllers.Find(element => element.type == ControllerType.Keyboard) != null;

					mPopup = Game.Instance.PopupManager.CreatePopup((isKeyboard) ? m_keyPopupPrefab : m_buttonPopupPrefab,
						controllers, mPlayer.Avatar, Camera.main.transform.position) as InputPopup;
					mPopup.RegisterEvent(UIEvent.EventType.Closed, OnInputPopupClosed);
				}
			}
			else if (pointerData.button == PointerEventData.InputButton.Right)
			{
				ActionElementMap actionElementMap = mSelectedButton.ActionElementMap;
				if (actionElementMap != null)
				{
					// Removes the binding from its own controller map, then blanks every slot that
					// referenced it.
					actionElementMap.controllerMap.DeleteElementMap(actionElementMap.id);
					ClearInputButton(actionElementMap);
				}
			}
		}

		public void OnDefaultsClicked(BaseEventData data)
		{
			if (mControllerMap.TryGetValue(mSelectedControllerToggle, out List<Controller> controllers))
			{
				foreach (Controller controller in controllers)
				{
					mPlayer.Input.controllers.maps.LoadDefaultMaps(controller.type);
				}
			}
			// Resets the deadzone to 0.4, then rebuilds the rows so they show the reloaded default
			// maps.
			m_deadzoneSlider.value = 0.4f;
			SelectController(mSelectedControllerToggle);
		}

		private void OnDeadzoneChanged(float value)
		{
			GameData.Instance.Deadzone = (float)value;

			Navigation navigation = m_deadzoneSlider.navigation;
			// Right navigation goes to the defaults button only while the slider sits at its
			// maximum, and is cleared otherwise.
			navigation.selectOnRight = (value == m_deadzoneSlider.maxValue) ? m_defaultsButton : null;
			m_deadzoneSlider.navigation = navigation;
		}

		/// <summary>
		/// Returns the button just before source in flattened row order, crossing row boundaries.
		/// Returns null for the first button or when source is not found.
		/// </summary>
		public Selectable GetInputButtonLeft(InputButton source)
		{
			InputButton result = null;

			foreach (InputActionItem actionItem in mInputActionItems)
			{
				foreach (InputButton button in actionItem.Buttons)
				{
					if (button == source)
					{
						return result;
					}

					result = button;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the button just after source in flattened order. Returns null for the last
		/// button.
		/// </summary>
		public Selectable GetInputButtonRight(InputButton source)
		{
			bool found = false;
			foreach (InputActionItem actionItem in mInputActionItems)
			{
				foreach (InputButton button in actionItem.Buttons)
				{
					if (found)
					{
						return button;
					}

					found = button == source;
				}
			}

			return null;
		}

		/// <summary>
		/// A static scratch list shared by GetInputButtonUp and GetInputButtonDown, cleared at the
		/// start of each call.
		/// </summary>
		static List<InputButton> sButtons = new List<InputButton>();

		public Selectable GetInputButtonUp(InputButton source)
		{
			sButtons.Clear();
			foreach (InputActionItem actionItem in mInputActionItems)
			{
				foreach (InputButton button in actionItem.Buttons)
				{
					// Steps back twice the source row's button count. Example with 2 buttons per
					// row: flat index 6 has 6 buttons before it (6 ≥ 4), so it returns index 2. If
					// there are too few earlier buttons, focus goes to the selected controller
					// toggle.
					if (button == source && sButtons.Count >= actionItem.Buttons.Count * 2)
					{
						return sButtons[sButtons.Count - actionItem.Buttons.Count * 2];
					}
					else
					{
						sButtons.Add(button);
					}
				}
			}

			foreach (UIButton controllerButton in m_controllerButtonGroup.Buttons)
			{
				if (controllerButton.Selected)
				{
					return controllerButton;
				}
			}

			return null;
		}

		public Selectable GetInputButtonDown(InputButton source)
		{
			sButtons.Clear();
			bool found = false;
			foreach (InputActionItem actionItem in mInputActionItems)
			{
				foreach (InputButton button in actionItem.Buttons)
				{
					if (found)
					{
						sButtons.Add(button);
						// Counts buttons after source and returns the one twice the row's button
						// count ahead. Example with 1 button per row: from index 0 it returns
						// index 2. If it runs out, it falls back to the deadzone slider when
						// visible, otherwise the OK button.
						if (sButtons.Count == actionItem.Buttons.Count * 2)
						{
							return button;
						}
					}
					else
					{
						found = button == source;
					}
				}
			}

			return m_deadzoneContainer.activeSelf ? (Selectable)m_deadzoneSlider : m_okButton;
		}

		/// <summary>
		/// Same previous and next scheme as the input buttons, applied to the controller toggles.
		/// </summary>
		public Selectable GetControllerButtonLeft(ControllerButton source)
		{
			UIButton result = null;

			foreach (UIButton button in m_controllerButtonGroup.Buttons)
			{
				if (button == source)
				{
					return result;
				}

				result = button;
			}

			return null;
		}

		public Selectable GetControllerButtonRight(ControllerButton source)
		{
			bool found = false;
			foreach (UIButton button in m_controllerButtonGroup.Buttons)
			{
				if (found)
				{
					return button;
				}

				found = button == source;
			}

			return null;
		}

		public void PageLeft()
		{
			m_controllerButtonGroup.Cycle(-1);
		}

		public void PageRight()
		{
			m_controllerButtonGroup.Cycle(1);
		}

		private void PopulateControllers()
		{
			// Any open capture popup is closed first, because the controller set it was opened for
			// is about to be rebuilt.
			if (mPopup != null)
			{
				mPopup.Close(string.Empty);
			}
			mSelectedControllerToggle = null;

			mControllerMap.Clear();

			// Child 0 is kept, because the template toggle itself is reused for the keyboard
			// group.
			for (int i = 1; i < m_controllerButtonGroup.transform.childCount; ++i)
			{
				Destroy(m_controllerButtonGroup.transform.GetChild(i).gameObject);
			}
			UIButton firstButton = null;

			if (mPlayer.Input.controllers.hasKeyboard)
			{
				UIButton button = firstButton = m_controllerTemplate;
				LocalizedText text = button.GetComponentInChildren<LocalizedText>();
				Keyboard keyboard = mPlayer.Input.controllers.Keyboard;
				text.Text = keyboard.name;
				// The mouse is listed before the keyboard, and that order sets which controller
				// gets the first empty slot in each row.
				mControllerMap.Add(button, new List<Controller>() { mPlayer.Input.controllers.Mouse, mPlayer.Input.controllers.Keyboard });
			}

			foreach (Joystick joystick in mPlayer.Input.controllers.Joysticks)
			{
				UIButton button = Instantiate<UIButton>(m_controllerTemplate, m_controllerButtonGroup.transform);
				// The keyboard toggle becomes the first selection when present, otherwise the
				// first joystick's toggle.
				firstButton = firstButton ?? button;
				LocalizedText text = button.GetComponentInChildren<LocalizedText>();
				text.Text = Game.Instance.InputSystem.GetJoystickName(joystick);
				mControllerMap.Add(button, new List<Controller>() { joystick });
			}

			if (firstButton != null)
			{
				firstButton.Selected = true;
			}
		}

		private void AddActionItem(InputAction action, Pole axis, string category, int max)
		{
			InputActionItem actionItem = Instantiate<InputActionItem>(m_actionTemplate, m_actionLayout.transform);
			actionItem.Initialize(action, axis, category, max);
			mInputActionItems.Add(actionItem);
		}

		private void AddActionElementMap(InputAction action, ActionElementMap elementMap, Controller controller, Pole axis)
		{
			// Rows are matched by action and pole. Bindings with no matching row are ignored.
			InputActionItem actionItem = mInputActionItems.Find(element => element.Action == action && element.Axis == axis);
			if (actionItem != null)
			{
				actionItem.AddActionElementMap(elementMap, controller);
			}
		}

		private void OnInputPopupClosed(UIEvent uiEvent)
		{
			// Only a popup closed with the "confirm" hint applies a binding. Any other close just
			// drops the reference to the popup.
			if (mPopup.Hint == "confirm")
			{
				ControllerPollingInfo pollingInfo = mPopup.PollingInfo;
				Controller controller = pollingInfo.controller;

				// The target map comes from the controller that was actually pressed, using the
				// selected row's category.
				ControllerMap controllerMap = mPlayer.Input.controllers.maps.GetMap(controller.type, controller.id, mSelectedActionItem.Category, "Default");
				Pole axis = mSelectedActionItem.Axis;
				InputAction action = mSelectedActionItem.Action;
				ActionElementMap elementMap = mSelectedButton.ActionElementMap;
				ActionElementMap newElementMap;

				// An empty slot, or a binding held in another controller's map, gets a new element
				// map in the target map, and the old binding is then deleted from its own map.
				// Otherwise the existing element map id is kept and replaced in place.
				if (elementMap == null || elementMap.controllerMap != controllerMap)
				{
					ElementAssignment elementAssignment = ElementAssignment.CompleteAssignment(GetAssignmentType(pollingInfo), pollingInfo.elementIdentifierId, (pollingInfo.axisPole == Pole.Positive) ? AxisRange.Positive : AxisRange.Negative,
						pollingInfo.keyboardKey, ModifierKeyFlags.None, action.id, axis, false);
					controllerMap.CreateElementMap(elementAssignment, out newElementMap);

					if (elementMap != null && elementMap.controllerMap != controllerMap)
					{
						elementMap.controllerMap.DeleteElementMap(elementMap.id);
					}
				}
				else
				{
					ElementAssignment elementAssignment = ElementAssignment.CompleteAssignment(GetAssignmentType(pollingInfo), pollingInfo.elementIdentifierId, (pollingInfo.axisPole == Pole.Positive) ? AxisRange.Positive : AxisRange.Negative,
						pollingInfo.keyboardKey, ModifierKeyFlags.None, action.id, axis, false, elementMap.id);
					controllerMap.ReplaceElementMap(elementAssignment, out newElementMap);
				}

				// Slots showing conflicting bindings are blanked before those conflicts are
				// removed, while the conflicting element maps can still be enumerated.
				controllerMap.ForEachElementAssignmentConflict(newElementMap, element =>
				{
					ClearInputButton(element);
				});
				controllerMap.RemoveElementAssignmentConflicts(newElementMap, false);
		
				mSelectedButton.Setup(newElementMap, mSelectedButton.Controller);
				mSelectedButton.Animate();
			}
			mPopup = null;
		}

		/// <summary>
		/// Matches by reference across every row, so more than one slot can be blanked.
		/// </summary>
		void ClearInputButton(ActionElementMap element)
		{
			foreach (InputActionItem actionItem in mInputActionItems)
			{
				foreach (InputButton button in actionItem.Buttons)
				{
					if (button.ActionElementMap == element)
					{
						button.Setup(null, button.Controller);
					}
				}
			}
		}

		/// <summary>
		/// Keyboard captures become key assignments and joystick axes become split-axis
		/// assignments. Everything else, including mouse input, becomes a button assignment.
		/// </summary>
		private static ElementAssignmentType GetAssignmentType(ControllerPollingInfo pollingInfo)
		{
			if (pollingInfo.controllerType == ControllerType.Keyboard)
			{
				return ElementAssignmentType.KeyboardKey;
			}
			else if (pollingInfo.controllerType == ControllerType.Joystick && pollingInfo.elementType == ControllerElementType.Axis)
			{
				return ElementAssignmentType.SplitAxis;
			}

			return ElementAssignmentType.Button;
		}
	}
}
