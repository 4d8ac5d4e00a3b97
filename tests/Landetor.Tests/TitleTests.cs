/*
 * Tests the title screen flow, from the title encounter's buttons to the zone a run starts in.
 * Each test first lays out the room scenes with LayOutRooms, then boots the game, which loads the
 * title room. It presses a button by selecting it in the EventSystem and sending a Rewired
 * confirm, then waits on the simulation until the expected zone is ready. The tests share
 * GameData.Instance and the scene registry, so Dispose returns the title room to a plain one. The
 * save tests reach saves only through the data folder handed to TestGame.Boot.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Landetor.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Landetor.Tests
{
	public class TitleTests : System.IDisposable
	{
		/// <summary>
		/// Number of markers in the peon line. With no save, a play is expected to lower peon_count
		/// by kMarkerCount - 1, which is 2 for 3 markers.
		/// </summary>
		const int kMarkerCount = 3;

		/// <summary>
		/// The scenes outlive a test: the next test's title room is a plain one again.
		/// </summary>
		public void Dispose()
		{
			Scenes.Room("TitleRoom");
		}

		/// <summary>
		/// The title room as its scene holds it: the title encounter with its popups, the peon line's
		/// markers, day and night scenery and the starting zone; the lobby as a plain room.
		/// </summary>
		static void LayOutRooms()
		{
			Scenes.Room("TitleRoom", (root, plain) =>
			{
				// A bare peon entity on Team1 with a MoverExt. It is handed to the title encounter
				// as its title peon.
				Entity peon = Prefabs.Entity("TitlePeon", AllianceManager.Team.Team1, typeof(MoverExt));
				Startup.Set(peon, "m_data", Resources.Load<PlayerCharacterData>("Data/EntityData/Peon"));
				Startup.Add<PeonPaletteSource>(peon.gameObject, "Sprite");
				// Kept under the room, as only the scene's room root outlives the scene.
				peon.transform.parent.SetParent(root.transform, false);
				// The plain room's group is reused. Its encounter list is cleared and refilled
				// below, so the title encounter is the only entry it can yield.
				EncounterGroup group = root.GetComponentInChildren<EncounterGroup>();
				TitleEncounter title = Startup.Add<TitleEncounter>(group.gameObject, "Title");
				Startup.Set(title, "m_guid", "title-encounter");
				Startup.Set(title, "m_stage", "");
				Startup.Set(title, "m_autoSpawn", (Encounter.AutoSpawnType)0);
				Startup.Set(title, "m_enemies", new List<Entity>());
				Startup.Set(title, "m_prohibitedEnemies", new List<Entity>());
				Startup.Set(title, "m_titlePopupPrefab", Resources.Load<Popup>("UI/Popups/Title/TitlePopup"));
				Startup.Set(title, "m_playPopupPrefab", Resources.Load<Popup>("UI/Popups/Play/PlayPopup"));
				Startup.Set(title, "m_playPopupDelay", 0.5f);
				Startup.Set(title, "m_titlePeon", peon);
				// Each marker sits at x = -2 * i: 0, -2 and -4 for three markers. Marker 0, at the
				// room's origin, is the head of the line.
				List<Transform> markers = new List<Transform>();
				for (int i = 0; i < kMarkerCount; i++)
				{
					markers.Add(Startup.Add<Transform>(root, "Marker " + i));
					markers[i].localPosition = new Vector3(-2f * i, 0f, 0f);
				}
				Startup.Set(title, "m_markers", markers);
				Startup.Set(title, "m_mineMarker", Startup.Add<Transform>(root, "Mine"));
				Startup.Set(title, "m_spawnMarker", Startup.Add<Transform>(root, "Spawn"));
				Startup.Set(title, "m_zoomMarker", Startup.Add<Transform>(root, "Zoom"));
				// Each scenery object is named after the field it fills and starts inactive.
				foreach (string scenery in new[] { "m_daytime", "m_nighttime" })
				{
					GameObject go = Startup.Add<Transform>(root, scenery).gameObject;
					go.SetActive(false);
					Startup.Set(title, scenery, go);
				}
				Startup.Set(title, "m_startingZone", Resources.Load<ZoneData>("Data/ZoneData/Lobby"));
				Startup.Set(title, "m_playAudio", "event:/Music/Lobby");
				group.Encounters.Clear();
				group.Encounters.Add(new EncounterData { weight = 1, encounter = title });
			});
			// The lobby room has no title encounter.
			Scenes.Room("LobbyRoom");
		}

		/// <summary>
		/// Waits for the title popup and confirms the named button.
		/// </summary>
		static void PressTitleButton(string button)
		{
			// Waits up to 120 frames; RunUntil fails the test if the popup never appears. The
			// lookup is repeated after the wait because the lambda keeps nothing.
			TestGame.RunUntil(() => Object.FindObjectOfType<TitlePopup>() != null, 120);
			TitlePopup popup = Object.FindObjectOfType<TitlePopup>();
			// The confirm press acts on whatever the EventSystem has selected, so the button is
			// found by its path under the popup and selected first.
			EventSystem.current.SetSelectedGameObject(popup.transform.Find("Buttons/" + button).gameObject);
			TestGame.Press(RewiredConsts.Action.menu_confirm);
		}

		static void RunUntilZone(Game game, ZoneData zone)
		{
			// A zone counts as ready when its data matches, it has a current room and the
			// simulation is running again. All three must hold before a test may touch the room or
			// avatars.
			TestGame.RunUntil(() => game.Simulation.Zone.Data == zone && game.Simulation.Zone.CurrentRoom != null && !game.Simulation.IsPaused, 600);
		}

		static void TakeNextZonePortal(Game game, Entity avatar)
		{
			// Builds a NextZone portal on Team3 and spawns it at the origin. It then runs a
			// one-node tree whose DoPortal targets the portal itself, with the avatar as the other
			// party.
			Entity prefab = Prefabs.Entity("Portal", AllianceManager.Team.Team3, typeof(PortalExt));
			prefab.GetExtension<PortalExt>().Type = PortalExt.PortalType.NextZone;
			Entity portal = game.Simulation.SpawnEntity(prefab, Vector3.zero, Quaternion.identity);
			game.BehaviorTreeRunner.Run(Prefabs.Tree(new DoPortal().Ref("m_target", "Self")), portal, avatar);
		}

		[Fact]
		public void PlayWithNoSaveStartsAStoryRunFromTheHeadOfThePeonLine()
		{
			LayOutRooms();
			Game game = Scenes.Boot();
			Assert.IsType<TitleEncounter>(game.Simulation.Zone.CurrentRoom.Encounter);
			Assert.Equal(Game.GameState.None, game.State);
			// Upgrade values are read before Play so the assertions below compare against them.
			int peons = GameData.Instance.GetUpgradeValue(Upgrade.peon_count);
			int plays = GameData.Instance.GetUpgradeValue(Upgrade.play_count);

			PressTitleButton("Play");
			// With no save on disk, Play skips the slot popup and goes straight into the run.
			Assert.Null(Object.FindObjectOfType<PlayPopup>());
			RunUntilZone(game, game.StartingZone);

			Assert.Equal(Game.GameMode.Story, game.Mode);
			Assert.Same(GameData.Instance.GetSaveData(0), GameData.Instance.ActiveSaveData);
			Assert.Equal("pc-peon", GameData.Instance.PeonID);
			Assert.Equal(plays + 1, GameData.Instance.GetUpgradeValue(Upgrade.play_count));
			// Worked example: with 10 peons and 3 markers, 10 - 3 + 1 = 8 are expected after the
			// play.
			Assert.Equal(peons - kMarkerCount + 1, GameData.Instance.GetUpgradeValue(Upgrade.peon_count));
		}

		[Fact]
		public void TheCreditsButtonLoadsTheCreditsZone()
		{
			LayOutRooms();
			Scenes.Room("CreditsRoom");
			Game game = Scenes.Boot();
			PressTitleButton("Credits");

			RunUntilZone(game, GameData.Instance.GetZoneData("zone-credits"));
			Assert.Equal("CreditsRoom", game.Simulation.Zone.CurrentRoom.name);
		}

		[Fact]
		public void PlayWithASaveOpensTheSlotsAndTheChosenSlotContinuesItsAutoSave()
		{
			// Save1.json is expected to appear as slot index 1 in the popup. Its autosave holds
			// seed 4242, the credits zone and a timer.
			string data = TestGame.NewDataPath("Save1.json", "{ \"peonName\": \"Ada\", \"peonID\": \"pc-peon\", \"autoSaveData\": { \"seed\": 4242, \"zone\": \"zone-credits\", \"timer\": 30 } }");
			LayOutRooms();
			Scenes.Room("CreditsRoom");
			Game game = TestGame.Boot(data);
			// Unlike Scenes.Boot, TestGame.Boot only waits for loading to finish, so the title
			// zone is awaited separately.
			RunUntilZone(game, game.TitleZone);

			PressTitleButton("Play");
			PlayPopup play = Object.FindObjectOfType<PlayPopup>();
			Assert.NotNull(play);
			SaveSlotListItem slot = System.Array.Find(play.GetComponentsInChildren<SaveSlotListItem>(), s => s.SlotIndex == 1);
			Assert.True(slot.SaveData.IsValid);
			// The slot shows its autosave's zone as the localized name "Credits".
			Assert.Equal("Credits", slot.transform.Find("Container/Content/Zone").GetComponent<LocalizedText>().Text);
			EventSystem.current.SetSelectedGameObject(slot.gameObject);
			TestGame.Press(RewiredConsts.Action.menu_confirm);

			ZoneData credits = GameData.Instance.GetZoneData("zone-credits");
			RunUntilZone(game, credits);
			Assert.Same(GameData.Instance.GetSaveData(1), GameData.Instance.ActiveSaveData);
			// Continuing an autosave restores its seed as the simulation's master seed.
			Assert.Equal(4242, game.Simulation.MasterSeed);
			Assert.NotNull(game.Simulation.GetPlayerByIndex(0).Avatar);
		}

		[Fact]
		public void ARunThatEntersTheFirstMineFloorAutoSavesThereAndItsSlotContinuesThere()
		{
			string data = TestGame.NewDataPath();
			LayOutRooms();
			foreach (string room in new[] { "MineEntrance", "MineTunnel", "MineShaft" })
			{
				Scenes.Room(room);
			}
			Game game = TestGame.Boot(data);
			RunUntilZone(game, game.TitleZone);
			PressTitleButton("Play");
			RunUntilZone(game, game.StartingZone);
			game.Simulation.SpawnAvatars();
			Entity avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			// Gold is set to 42 and 1 HP is taken, so the continued run can be told apart from a
			// fresh avatar.
			avatar.GetExtension<InventoryExt>().SetResource(GameData.Instance.GoldResource, 42);
			HealthExt health = avatar.GetExtension<HealthExt>();
			health.ChangeHP(null, null, HealthExt.DamageType.Direct, true, -1, out int result);
			int hp = health.CurrentHP;
			Assert.True(hp < health.MaxHP);

			// The lobby's NextZone portal leads to the first mine floor, which autosaves on its load.
			TakeNextZonePortal(game, avatar);
			ZoneData mine = GameData.Instance.GetZoneData("zone-mine-1");
			RunUntilZone(game, mine);
			Assert.Contains(Object.FindObjectsOfType<Popup>(), popup => popup.name.StartsWith("AutoSavePopup"));
			Assert.Equal("zone-mine-1", GameData.Instance.ActiveSaveData.AutoSaveData.zone);

			// A second boot on the same folder plays the part of a later run.
			game = TestGame.Boot(data);
			RunUntilZone(game, game.TitleZone);
			PressTitleButton("Play");
			// The run was started with no save on disk, so its autosave is expected in slot 0.
			SaveSlotListItem slot = System.Array.Find(Object.FindObjectOfType<PlayPopup>().GetComponentsInChildren<SaveSlotListItem>(), s => s.SlotIndex == 0);
			EventSystem.current.SetSelectedGameObject(slot.gameObject);
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			RunUntilZone(game, GameData.Instance.GetZoneData("zone-mine-1"));
			avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			Assert.Equal(42, avatar.GetExtension<InventoryExt>().GetResource(GameData.Instance.GoldResource));
			Assert.Equal(hp, avatar.GetExtension<HealthExt>().CurrentHP);
		}

		[Fact]
		public void ANextZoneOverrideSendsTheLobbysNextZonePortalToTheOverridingZone()
		{
			LayOutRooms();
			Scenes.Room("DetourRoom");
			Game game = Scenes.Boot();
			PressTitleButton("Play");
			RunUntilZone(game, game.StartingZone);
			game.Simulation.SpawnAvatars();
			Entity avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			Assert.NotNull(game.Simulation.Zone.Data.NextZone);

			ZoneData detour = Scenes.Zone("Detour", ZoneData.ZoneLayoutType.Fixed, new[] { "DetourRoom" });
			// The override takes the place of the lobby's own NextZone, which is checked to be
			// non-null above.
			game.Simulation.Zone.SetNextZoneOverride(detour);
			TakeNextZonePortal(game, avatar);
			RunUntilZone(game, detour);
			Assert.Equal("DetourRoom", game.Simulation.Zone.CurrentRoom.name);
		}
	}
}
