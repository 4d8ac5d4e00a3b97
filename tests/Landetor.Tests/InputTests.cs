/*
 * Exercises player input through Rewired. The tests cover remapping a key from the options popup
 * and keeping it across a restart, a saved map applied to a newly connected joystick, and the
 * per-player context stack. They also cover the tab that appears for a pad connected while options
 * is open. Presses are made by setting button values on ReInput's keyboard or joystick and
 * stepping frames. Results are read from the player's Input and from the popup's UI.
 */
using System;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Actions = RewiredConsts.Action;

namespace Landetor.Tests
{
	public class InputTests
	{
		[Fact]
		public void ARemappedKeySurvivesARestartAndReplacesTheKeyItTookOver()
		{
			string data = TestGame.NewDataPath();
			Game game = TestGame.Boot(data);
			SimulationPlayer player = game.Simulation.GetPlayerByIndex(0);
			// Opens the options popup and clicks its Input tab, so the remapper's action items
			// exist after a frame.
			OptionsPopup options = (OptionsPopup)game.PopupManager.CreatePopup(Resources.Load<OptionsPopup>("UI/Popups/Options/OptionsPopup"), null, Entity.kNone, Vector3.zero);
			options.transform.Find("Tabs/Input").GetComponent<UIButton>().DoClick();
			InputRemapper remapper = options.InputRemapper;
			TestGame.Frames(1);

			// The first button of the jump item starts bound to Space.
			InputButton jump = Array.Find(remapper.GetComponentsInChildren<InputActionItem>(), item => item.Action.id == Actions.jump).Buttons[0];
			Assert.Equal("Space", jump.ActionElementMap.elementIdentifierName);
			// Clicking that button starts listening for a new key; holding K for two frames binds
			// it, and the map then names K.
			remapper.OnPointerClick(new PointerEventData(EventSystem.current) { pointerPress = jump.gameObject });
			Keyboard keyboard = ReInput.controllers.Keyboard;
			keyboard.SetButtonValue((int)KeyCode.K, true);
			TestGame.Frames(2);
			keyboard.SetButtonValue((int)KeyCode.K, false);
			Assert.Equal("K", jump.ActionElementMap.elementIdentifierName);
			// Options is closed before Quit, and Config.json then holding a ControllerMap entry
			// shows that the remap was saved.
			options.Close();
			TestGame.Quit();
			Assert.Contains("ControllerMap", File.ReadAllText(Path.Combine(data, "Config.json")));

			// After the reboot, the player and the keyboard are fetched again from the new game.
			game = TestGame.Boot(data);
			player = game.Simulation.GetPlayerByIndex(0);
			keyboard = ReInput.controllers.Keyboard;
			keyboard.SetButtonValue((int)KeyCode.K, true);
			TestGame.Frames(1);
			// K triggers jump but not secondary, and Space no longer triggers jump, so the remap
			// replaced Space instead of adding a second key.
			Assert.True(player.Input.GetButton(Actions.jump));
			Assert.False(player.Input.GetButton(Actions.secondary));
			keyboard.SetButtonValue((int)KeyCode.K, false);
			keyboard.SetButtonValue((int)KeyCode.Space, true);
			TestGame.Frames(1);
			Assert.False(player.Input.GetButton(Actions.jump));
		}

		[Fact]
		public void AConnectedPadGetsItsSavedMapAndContextsStackPerPlayer()
		{
			Game game = TestGame.Boot();
			SimulationPlayer player = game.Simulation.GetPlayerByIndex(0);
			// The saved joystick map binds jump to element 7 and is stored under the id pad-1
			// before the pad with that id connects.
			ControllerMap saved = new ControllerMap(ControllerType.Joystick, "Default");
			saved.CreateElementMap(Actions.jump, Pole.Positive, 7, ControllerElementType.Button, AxisRange.Full, false);
			GameData.Instance.AddControllerMap("pad-1", saved.ToXmlString());
			int changes = 0;
			// Counts ControllerChagedEvent (spelled as in the code) across connecting and removing
			// the pad; the check below expects 2.
			game.InputSystem.ControllerChagedEvent += () => changes++;

			Joystick pad = ReInput.controllers.AddJoystick("Pad", Guid.NewGuid(), true, "pad-1");
			pad.SetButtonValue(7, true);
			// Button 13 still triggers zoom_map, a binding that the saved map does not mention.
			pad.SetButtonValue(13, true);
			TestGame.Frames(1);
			Assert.True(player.Input.GetButton(Actions.jump));
			Assert.True(player.Input.GetButton(Actions.zoom_map));
			pad.SetButtonValue(7, false);
			// With 7 released and 6 pressed, jump is off, so 6 is not a jump button under the
			// saved map.
			pad.SetButtonValue(6, true);
			TestGame.Frames(1);
			Assert.False(player.Input.GetButton(Actions.jump));
			ReInput.controllers.RemoveJoystick(pad);
			Assert.Equal(2, changes);

			// Once the modal PopupContext is on the stack, adding another context is refused. The
			// modal is then the active context, and removing it makes bottom active again.
			InputContext bottom = new GameObject("Bottom").AddComponent<NullContext>();
			PopupContext modal = new GameObject("Modal").AddComponent<PopupContext>();
			Example.Startup.Set(modal, "m_modal", true);
			InputContext refused = new GameObject("Refused").AddComponent<NullContext>();
			Assert.True(game.InputSystem.AddContext(player.ID, bottom));
			Assert.True(game.InputSystem.AddContext(player.ID, modal));
			Assert.False(game.InputSystem.AddContext(player.ID, refused));
			Assert.Same(modal, game.InputSystem.GetActiveContext(player.ID));
			Assert.True(game.InputSystem.RemoveContext(player.ID, modal));
			Assert.Same(bottom, game.InputSystem.GetActiveContext(player.ID));
		}

		[Fact]
		public void APadConnectedWhileOptionsIsOpenGetsATabNamedByTheControllerData()
		{
			Game game = TestGame.Boot();
			OptionsPopup options = (OptionsPopup)game.PopupManager.CreatePopup(Resources.Load<OptionsPopup>("UI/Popups/Options/OptionsPopup"), null, Entity.kNone, Vector3.zero);
			Transform tabs = options.InputRemapper.transform.Find("Controllers");

			// A fixed guid for the pad; the tab added last for it must be named Gamepad a frame
			// later.
			ReInput.controllers.AddJoystick("Pad", new Guid("5e4a7c1d-2b3f-4d6e-9a8b-0c1d2e3f4a5b"));
			TestGame.Frames(1);
			Assert.Equal("Gamepad", tabs.GetChild(tabs.childCount - 1).GetComponentInChildren<LocalizedText>().Text);
		}
	}
}
