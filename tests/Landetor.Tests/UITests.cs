/*
 * Drives the game's popups and HUD through simulated input and asserts what they open, pause, save
 * or close. Each test boots to the title zone with BootToTitle, then opens a popup either by
 * pressing a Rewired action (TestGame.Press gives one frame pressed and one released) or by
 * calling PopupManager.CreatePopup. Buttons are chosen by their transform path inside the popup
 * and made the EventSystem selection, so the next menu_confirm acts on them. The tests share
 * EventSystem.current, GameData.Instance and Host, which is why TestGame turns off test
 * parallelization.
 */
using System.IO;
using BehaviorDesigner.Runtime;
using Landetor.Example;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Landetor.Tests
{
	public class UITests
	{
		/// <summary>
		/// Boots and waits for the title zone to be in play (its load closes every popup), its room
		/// laid out as a plain room when nothing else lays it out.
		/// </summary>
		static Game BootToTitle(string dataPath = null)
		{
			// CanStreamedLevelBeLoaded is false when the build holds no TitleRoom scene, and
			// registering one through Scenes.Room lets the boot find a room to load.
			if (!Application.CanStreamedLevelBeLoaded("TitleRoom"))
			{
				Scenes.Room("TitleRoom");
			}
			Game game = TestGame.Boot(dataPath);
			// Unlike Scenes.Boot, this wait does not check Zone.Data; it waits for the room and an
			// unpaused simulation, so popups opened afterwards are not closed by the zone load.
			TestGame.RunUntil(() => game.Simulation.Zone.CurrentRoom != null && !game.Simulation.IsPaused);
			return game;
		}

		/// <summary>
		/// Spawns player 0's avatar and lets the player's input reach it, as a room's start does.
		/// </summary>
		static Entity SpawnAvatarWithInput(Game game)
		{
			// The avatar is spawned at the origin with an empty SharedEntity passed as its second
			// argument.
			SimulationPlayer player = game.Simulation.GetPlayerByIndex(0);
			player.SpawnAvatar(Vector3.zero, new SharedEntity());
			// Without EnableInput, presses such as zoom_map and system_select would not reach the
			// avatar's input contexts.
			player.EnableInput();
			return player.Avatar;
		}

		static void Select(Component popup, string path)
		{
			// Find returns null for a wrong path, and reading .gameObject on it throws, so a
			// renamed button fails here rather than at the assert.
			EventSystem.current.SetSelectedGameObject(popup.transform.Find(path).gameObject);
		}

		[Fact]
		public void PauseGiveUpAskedAndConfirmedEndsTheRun()
		{
			Game game = BootToTitle();
			Entity avatar = SpawnAvatarWithInput(game);
			// The state is set to Playing so the move to GameOver after the confirmation can be
			// seen.
			game.State = Game.GameState.Playing;
			bool gameOver = false;
			game.Simulation.RegisterEvent(SimulationEvent.EventType.GameOver, e => gameOver = true);

			Assert.False(game.Simulation.IsPaused);
			// system_start opens the pause popup and pauses the simulation in the same press.
			TestGame.Press(RewiredConsts.Action.system_start);
			PausePopup pause = Object.FindObjectOfType<PausePopup>();
			Assert.NotNull(pause);
			Assert.True(game.Simulation.IsPaused);

			Select(pause, "Buttons/GiveUp");
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			ConfirmationPopup confirmation = Object.FindObjectOfType<ConfirmationPopup>();
			Assert.NotNull(confirmation);
			// Choosing GiveUp only asks; the run is not ended until the confirmation is confirmed.
			Assert.Equal(Game.GameState.Playing, game.State);

			Select(confirmation, "Confirm");
			TestGame.Press(RewiredConsts.Action.menu_confirm);

			Assert.Equal(Game.GameState.GameOver, game.State);
			Assert.True(gameOver);
			Assert.False(avatar.Alive);
		}

		[Fact]
		public void PlayPopupDeletesASlotOnlyWhenTheConfirmationIsConfirmed()
		{
			Game game = BootToTitle();
			// Saving slot 1 writes Saves/Save1.json under this test's own data folder, which the
			// file checks below depend on.
			GameData.Instance.GetSaveData(1).Save();
			string file = Path.Combine(Host.DataPath, "Saves", "Save1.json");
			Assert.True(File.Exists(file));

			Popup play = game.PopupManager.CreatePopup(Resources.Load<Popup>("UI/Popups/Play/PlayPopup"), null, Entity.kNone, Vector3.zero);
			// Array.Find returns null when no slot has index 1, and the next line would then
			// throw.
			SaveSlotListItem slot = System.Array.Find(play.GetComponentsInChildren<SaveSlotListItem>(), s => s.SlotIndex == 1);
			Assert.True(slot.SaveData.IsValid);

			EventSystem.current.SetSelectedGameObject(slot.gameObject);
			TestGame.Press(RewiredConsts.Action.interact);
			Assert.NotNull(Object.FindObjectOfType<ConfirmationPopup>());
			// Cancelling the confirmation must leave both the file and the slot in place.
			TestGame.Press(RewiredConsts.Action.menu_cancel);
			// The confirmation may take frames to go away, so this waits up to 60 rather than
			// asserting at once.
			TestGame.RunUntil(() => Object.FindObjectOfType<ConfirmationPopup>() == null, 60);
			Assert.True(File.Exists(file));

			EventSystem.current.SetSelectedGameObject(slot.gameObject);
			TestGame.Press(RewiredConsts.Action.interact);
			ConfirmationPopup confirmation = Object.FindObjectOfType<ConfirmationPopup>();
			Select(confirmation, "Confirm");
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			Assert.False(File.Exists(file));
			Assert.False(GameData.Instance.GetSaveData(1).IsValid);
		}

		[Fact]
		public void OptionsFromThePauseMenuAreAppliedAndSavedInTheConfig()
		{
			// The path is kept so the test can read Config.json after quitting and boot again into
			// the same folder.
			string data = TestGame.NewDataPath();
			Game game = BootToTitle(data);
			game.Hud.ShowPausePopup(Entity.kNone);
			Select(Object.FindObjectOfType<PausePopup>(), "Buttons/Options");
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			OptionsPopup options = Object.FindObjectOfType<OptionsPopup>();

			options.transform.Find("Tabs/Audio").GetComponent<UIButton>().DoClick();
			Assert.True(options.transform.Find("Pages/Audio").gameObject.activeSelf);
			// The slider works in percent: 40 gives a MusicVolume of 0.4, compared to 3 decimals.
			options.transform.Find("Pages/Audio/MusicVolume").GetComponent<UISlider>().value = 40f;
			Assert.Equal(0.4f, game.AudioManager.MusicVolume, 3);
			// The ScreenShake button flips the setting; it starts true, as the reset check below
			// shows.
			options.transform.Find("Pages/Gameplay/ScreenShake").GetComponent<UIButton>().DoClick();
			Assert.False(GameData.Instance.ScreenShake);

			// Quitting writes Config.json; the wait allows only 5 frames for Host.HasQuit.
			TestGame.Quit();
			string config = File.ReadAllText(Path.Combine(data, "Config.json"));
			Assert.Contains("\"screenShake\": false", config);
			// Booting again into the same folder proves the values were read back from the config,
			// not only held in memory.
			game = BootToTitle(data);
			Assert.Equal(0.4f, GameData.Instance.MusicVolume, 3);
			Assert.False(GameData.Instance.ScreenShake);

			// Reset, once confirmed, puts the defaults back.
			options = (OptionsPopup)game.PopupManager.CreatePopup(Resources.Load<Popup>("UI/Popups/Options/OptionsPopup"), null, Entity.kNone, Vector3.zero);
			// OnResetClicked only opens a confirmation; the defaults, volume 1 and screen shake
			// on, come back once it is confirmed.
			options.OnResetClicked();
			Select(Object.FindObjectOfType<ConfirmationPopup>(), "Confirm");
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			Assert.Equal(1f, game.AudioManager.MusicVolume, 3);
			Assert.True(GameData.Instance.ScreenShake);
		}

		[Fact]
		public void ABindingSlotClickedOnTheOptionsScreenStartsARebindAndDefaultsPutsTheKeyBack()
		{
			Game game = BootToTitle();
			OptionsPopup options = (OptionsPopup)game.PopupManager.CreatePopup(Resources.Load<Popup>("UI/Popups/Options/OptionsPopup"), null, Entity.kNone, Vector3.zero);
			options.transform.Find("Tabs/Input").GetComponent<UIButton>().DoClick();
			// One frame passes after the tab switch before Jump searches the remapper's rows.
			TestGame.Frames(1);

			InputButton jump = Jump(options);
			// The click is sent straight to the EventTrigger with pointerPress set to the button,
			// which opens the InputPopup that waits for a key.
			jump.GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(EventSystem.current) { pointerPress = jump.gameObject });
			Assert.NotNull(Object.FindObjectOfType<InputPopup>());
			ReInput.controllers.Keyboard.SetButtonValue((int)KeyCode.K, true);
			// K is held for two frames so the input popup reads it before it is released.
			TestGame.Frames(2);
			ReInput.controllers.Keyboard.SetButtonValue((int)KeyCode.K, false);
			// Jump is called again instead of reusing jump, so the assert reads the button as it
			// stands after the rebind.
			Assert.Equal("K", Jump(options).ActionElementMap.elementIdentifierName);

			options.transform.Find("Pages/Input/Remapper/Defaults").GetComponent<UIButton>().DoClick();
			TestGame.Frames(1);
			// Defaults puts the jump binding back to Space.
			Assert.Equal("Space", Jump(options).ActionElementMap.elementIdentifierName);
		}

		static InputButton Jump(OptionsPopup options)
		{
			// Takes the first button of the row whose action is jump; with no such row, Find
			// returns null and this throws.
			return System.Array.Find(options.InputRemapper.GetComponentsInChildren<InputActionItem>(), item => item.Action.id == RewiredConsts.Action.jump).Buttons[0];
		}

		[Fact]
		public void AKickerShowsItsTextAndClosesByItself()
		{
			Game game = BootToTitle();
			ShowKicker kicker = new ShowKicker();
			TargetData target = new TargetData { type = TargetData.TargetType.Position };
			target.position.Value = new Vector3(2f, 0f, 1f);
			Startup.Set(kicker, "m_target", target);
			LocID text = "KICKER_TEST";
			Startup.Set(kicker, "m_locID", text);

			// OnUpdate is called directly on the task, with no tree or runner, and opens a
			// StatusPopup at the target position.
			kicker.OnUpdate();
			StatusPopup popup = Object.FindObjectOfType<StatusPopup>();
			Assert.NotNull(popup);
			TestGame.Frames(2);
			Assert.True(popup.GetComponentInChildren<LocalizedText>().LocID == text);

			// Unity's overloaded equality makes a destroyed popup compare equal to null, so this
			// waits up to 120 frames for it to close itself.
			TestGame.RunUntil(() => popup == null, 120);
		}

		[Fact]
		public void AListRowShowsItsTooltipWhileThePointerIsOverIt()
		{
			Game game = BootToTitle();
			UIListItem row = Startup.Add<UIListItem>(game.Hud.gameObject, "Row");
			UITooltipable tooltipable = row.gameObject.AddComponent<UITooltipable>();
			Startup.Set(tooltipable, "m_tooltipPrefab", Resources.Load<Tooltip>("UI/Tooltips/EntityTooltip"));
			// The first PC entry is read as EntityData; the tooltip's Name text must carry that
			// entry's DisplayName.
			EntityData data = GameData.Instance.PCCollection[0] as EntityData;
			row.Initialize(data);

			tooltipable.OnPointerEnter(new PointerEventData(EventSystem.current));
			EntityTooltip tooltip = Object.FindObjectOfType<EntityTooltip>();
			Assert.NotNull(tooltip);
			Assert.True(tooltip.transform.Find("Name").GetComponent<LocalizedText>().LocID == data.DisplayName);

			tooltipable.OnPointerExit(new PointerEventData(EventSystem.current));
			TestGame.Frames(1);
			// The tooltip is gone one frame after the pointer leaves the row.
			Assert.Null(Object.FindObjectOfType<EntityTooltip>());
		}

		[Fact]
		public void TheBossBarFadesInAndTheFamiliarPanelShowsItsTooltipOnHover()
		{
			Game game = BootToTitle();
			// The boss carries HealthExt and is on Team2; the bar is read from the HUD's resource
			// panel.
			Entity boss = game.Simulation.SpawnEntity(Prefabs.Entity("Boss", AllianceManager.Team.Team2, typeof(HealthExt)), Vector3.zero, Quaternion.identity);
			HPBar bar = game.Hud.ResourcePanel.BossHPBar;
			// With m_timed false, the bar is checked with no frames run after the tree starts: it
			// is active and fully opaque.
			game.BehaviorTreeRunner.Run(Prefabs.Tree(new ShowBossHP().With("m_target", boss).With("m_timed", false)), null, null);
			Assert.True(bar.gameObject.activeSelf);
			Assert.Equal(1f, bar.GetComponent<CanvasGroup>().alpha);

			// The avatar brings the chosen familiar, which the familiar panel shows.
			GameData.Instance.Load(0);
			// Save slot 0 is loaded before the familiar is set, and SpawnAvatars then brings the
			// Canary as the pet.
			GameData.Instance.SetFamiliar(Resources.Load<FamiliarData>("Data/Items/Familiars/Canary"));
			// The resource panel is turned on so the familiar panel inside it can be found and
			// hovered.
			game.Hud.ResourcePanel.gameObject.SetActive(true);
			game.Simulation.SpawnAvatars();
			UITooltipable familiar = game.Hud.GetComponentInChildren<FamiliarPanel>().GetComponent<UITooltipable>();
			familiar.OnPointerEnter(new PointerEventData(EventSystem.current));
			Assert.NotNull(Object.FindObjectOfType<FamiliarTooltip>());
			familiar.OnPointerExit(new PointerEventData(EventSystem.current));
			TestGame.Frames(1);
			Assert.Null(Object.FindObjectOfType<FamiliarTooltip>());
		}

		[Fact]
		public void TheBookOpensOnlyOnceTheTomeIsUnlockedAndShowsTheChosenChapter()
		{
			Game game = BootToTitle();
			SpawnAvatarWithInput(game);

			// Before tome_unlocked is set, system_select opens no book.
			TestGame.Press(RewiredConsts.Action.system_select);
			Assert.Null(Object.FindObjectOfType<BookPopup>());

			GameData.Instance.SetUpgradeValue(Upgrade.tome_unlocked, 1);
			Assert.False(game.Simulation.IsPaused);
			TestGame.Press(RewiredConsts.Action.system_select);
			BookPopup book = Object.FindObjectOfType<BookPopup>();
			Assert.NotNull(book);
			Assert.True(game.Simulation.IsPaused);
			// The book opens on the Player chapter, its name text matching PeonName.
			Assert.Equal(1f, book.transform.Find("Chapters/Player").GetComponent<CanvasGroup>().alpha);
			Assert.Equal(GameData.Instance.PeonName, book.transform.Find("Chapters/Player/Name").GetComponent<LocalizedText>().Text);

			book.transform.Find("Tabs/Bestiary").GetComponent<UIButton>().DoClick();
			Assert.Equal(1f, book.transform.Find("Chapters/Bestiary").GetComponent<CanvasGroup>().alpha);
			Assert.Equal(0f, book.transform.Find("Chapters/Player").GetComponent<CanvasGroup>().alpha);
			EntityListItem[] enemies = book.transform.Find("Chapters/Bestiary/Scroll/Viewport/Content").GetComponentsInChildren<EntityListItem>();
			// The bestiary lists Goblin then Bat, in that order, and its info number shows 1.
			Assert.Equal(new[] { "Goblin", "Bat" }, System.Array.ConvertAll(enemies, item => item.Data.name));
			Assert.Equal("1", book.transform.Find("Chapters/Bestiary/Info/Number").GetComponent<LocalizedText>().Text);

			// A second system_select closes the book, and the simulation resumes.
			TestGame.Press(RewiredConsts.Action.system_select);
			TestGame.RunUntil(() => Object.FindObjectOfType<BookPopup>() == null, 60);
			Assert.False(game.Simulation.IsPaused);
		}

		[Fact]
		public void ZoomMapExpandsAndShrinksTheMinimapWithNoToggleSoundSet()
		{
			Game game = BootToTitle();
			SpawnAvatarWithInput(game);

			// Each zoom_map press toggles the minimap between Expanded and Normal.
			TestGame.Press(RewiredConsts.Action.zoom_map);
			Assert.Equal(MiniMap.ModeType.Expanded, game.Hud.MiniMap.Mode);
			TestGame.Press(RewiredConsts.Action.zoom_map);
			Assert.Equal(MiniMap.ModeType.Normal, game.Hud.MiniMap.Mode);
			Assert.False(game == null);
		}

		[Fact]
		public void TheChaosWheelPausesWhileItSpinsAndClosesWithAResult()
		{
			Game game = BootToTitle();
			GameData.Instance.Load(0);
			GameData.Instance.SetFamiliar(Resources.Load<FamiliarData>("Data/Items/Familiars/Canary"));
			game.Simulation.SpawnAvatars();
			Entity canary = game.Simulation.GetPlayerByIndex(0).Avatar.GetExtension<PetOwnerExt>().GetPet(PetOwnerExt.PetSlotType.Primary);
			// The Canary pet is passed as the popup's source entity; opening the popup pauses the
			// simulation.
			Popup chaos = game.PopupManager.CreatePopup(Resources.Load<Popup>("UI/Popups/Chaos/ChaosPopup"), canary, Entity.kNone, Vector3.zero);
			string result = null;
			// The hint is captured in the Closed handler because chaos compares equal to null once
			// destroyed.
			chaos.RegisterEvent(UIEvent.EventType.Closed, closed => result = chaos.Hint);

			Assert.True(game.Simulation.IsPaused);
			TestGame.RunUntil(() => chaos == null, 600);
			// The popup picks one of five results by itself; the test accepts any of them.
			Assert.Contains(result, new[] { "chaos_white", "chaos_green", "chaos_blue", "chaos_red", "chaos_black" });
			Assert.False(game.Simulation.IsPaused);
		}

		[Fact]
		public void InteractAtAPromptPromptsTheInteractable()
		{
			Game game = BootToTitle();
			Entity avatar = SpawnAvatarWithInput(game);
			Entity prefab = Prefabs.Entity("Sign", AllianceManager.Team.Team3, typeof(InteractableExt), typeof(BasicPromptContext));
			// The prompt popup and LocID are set on the prefab before spawning, so the spawned
			// sign carries them.
			Startup.Set(prefab.GetComponent<BasicPromptContext>(), "m_promptPopup", Resources.Load<Popup>("UI/Popups/Prompt/PromptPopup"));
			LocID text = "PROMPT_TEST";
			Startup.Set(prefab.GetComponent<BasicPromptContext>(), "m_locID", text);
			Entity sign = game.Simulation.SpawnEntity(prefab, Vector3.right, Quaternion.identity);
			bool prompted = false;
			sign.RegisterEvent(EntityEvent.EventType.Prompted, (target, entityEvent) => prompted = true);

			// Interact is called directly, not through a key press; the interact press afterwards
			// answers the prompt and raises Prompted on the sign.
			sign.GetExtension<InteractableExt>().Interact(avatar, InteractableExt.InteractionState.Interact);
			Prompt prompt = Object.FindObjectOfType<Prompt>();
			Assert.True(prompt.GetComponentInChildren<LocalizedText>().LocID == text);
			TestGame.Press(RewiredConsts.Action.interact);
			Assert.True(prompted);
		}
	}
}
