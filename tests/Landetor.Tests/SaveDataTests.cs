/*
 * Exercises GameData's save slots on disk under a fresh data path: writing, backup on quit, moving
 * a corrupt slot to BadSaves, deleting to DeletedSaves, keeping ten backups, resetting upgrade
 * values on quit to title and on game over, and carrying auto-saves into a later run. Tests reboot
 * on the same path to read back what was written, so each check follows a boot, act, then quit or
 * reload order.
 */
using System.IO;
using Landetor.Example;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	public class SaveDataTests
	{
		[Fact]
		public void ASlotIsSavedBackedUpAndDeletedAndACorruptSlotIsMovedAside()
		{
			string data = TestGame.NewDataPath();
			string saves = Path.Combine(data, "Saves");
			TestGame.Boot(data);
			// The fresh path has no Save0.json yet, so loading slot 0 fails.
			Assert.False(GameData.Instance.Load(0));
			GameData.Instance.SetPeonName("Grimbork");
			ItemData lantern = Resources.Load<ItemData>("Data/Items/Lantern");
			Assert.True(GameData.Instance.Discover(lantern));
			GameData.Instance.Unlock(Resources.Load<ItemData>("Data/Items/NetherUnlock"));
			// Clearing the auto-save writes the slot file, as the next line checks.
			GameData.Instance.ClearAutoSave(Game.GameMode.Story);
			Assert.True(File.Exists(Path.Combine(saves, "Save0.json")));
			// An unparsable Save1.json, which the next boot must move aside.
			File.WriteAllText(Path.Combine(saves, "Save1.json"), "{ this is not a save");
			TestGame.Quit();
			Assert.Contains(Directory.GetDirectories(Path.Combine(data, "Backup")), folder => File.Exists(Path.Combine(folder, "Save0.json")));

			TestGame.Boot(data);
			Assert.False(File.Exists(Path.Combine(saves, "Save1.json")));
			Assert.Single(Directory.GetFiles(Path.Combine(data, "BadSaves")));
			Assert.True(GameData.Instance.Load(0));
			Assert.Equal("Grimbork", GameData.Instance.PeonName);
			Assert.True(GameData.Instance.IsDiscovered(lantern));
			Assert.True(GameData.Instance.IsUnlocked(lantern));
			// The lantern's discovery and unlock survive the reload, but the test expects
			// item-nether-unlock not to be listed.
			Assert.DoesNotContain("item-nether-unlock", GameData.Instance.Unlocked);

			string guid = GameData.Instance.SaveGUID;
			Assert.True(GameData.Instance.Delete(0));
			Assert.False(File.Exists(Path.Combine(saves, "Save0.json")));
			// Delete keeps a copy under DeletedSaves named by the save's guid, which is read
			// before deleting. A second Delete on the emptied slot returns false.
			Assert.True(File.Exists(Path.Combine(data, "DeletedSaves", guid + ".json")));
			Assert.False(GameData.Instance.GetSaveData(0).IsValid);
			Assert.False(GameData.Instance.Delete(0));
		}

		[Fact]
		public void BackupKeepsTheNewestTenSnapshots()
		{
			string data = TestGame.NewDataPath();
			TestGame.Boot(data);
			GameData.Instance.Load(2);
			GameData.Instance.ClearAutoSave(Game.GameMode.Rogue);
			// Twelve backups of slot 2 leave ten folders, each holding Save2.json.
			for (int i = 0; i < 12; i++)
			{
				GameData.Instance.Backup();
			}
			string[] folders = Directory.GetDirectories(Path.Combine(data, "Backup"));
			Assert.Equal(10, folders.Length);
			Assert.All(folders, folder => Assert.True(File.Exists(Path.Combine(folder, "Save2.json"))));
		}

		[Fact]
		public void UpgradeLifetimesAreResetByQuitToTitleAndByGameOver()
		{
			Game game = TestGame.Boot();
			GameData gameData = GameData.Instance;
			gameData.Load(0);
			game.Mode = Game.GameMode.Story;
			game.State = Game.GameState.Playing;
			gameData.SetUpgradeValue(Upgrade.play_count, 7);
			gameData.SetUpgradeValue(Upgrade.map_revealed, 1);
			gameData.SetUpgradeValue(Upgrade.prisoner_key, 2);
			gameData.SetUpgradeValue(Upgrade.heavy_conscience, 3);
			gameData.SetUpgradeValue(Upgrade.apprentice_met, 9);
			// Set to 9 but read back as 5, so apprentice_met is held at 5.
			Assert.Equal(5, gameData.GetUpgradeValue(Upgrade.apprentice_met));

			game.QuitToTitle();
			Assert.False(gameData.IsSaveFileLoaded());
			gameData.Load(0);
			// Quitting to title reset heavy_conscience and kept map_revealed.
			Assert.Equal(0, gameData.GetUpgradeValue(Upgrade.heavy_conscience));
			Assert.Equal(1, gameData.GetUpgradeValue(Upgrade.map_revealed));

			game.State = Game.GameState.Playing;
			game.GameOver(false);
			Assert.Equal(Game.GameState.GameOver, game.State);
			Assert.NotNull(gameData.GetPCData(gameData.PeonID));
			Assert.False(string.IsNullOrEmpty(gameData.PeonName));
			game.Restart();
			// Game over followed by restart resets map_revealed and prisoner_key, while play_count
			// keeps its 7.
			Assert.Equal(0, gameData.GetUpgradeValue(Upgrade.map_revealed));
			Assert.Equal(0, gameData.GetUpgradeValue(Upgrade.prisoner_key));
			Assert.Equal(7, gameData.GetUpgradeValue(Upgrade.play_count));
		}

		[Fact]
		public void ASaveMadeInTheLobbyContinuesWithItsGold()
		{
			// A lobby auto-save holding 55 gold. Both the title and lobby rooms are registered
			// before boot so those zones have rooms to lay out.
			string data = TestGame.NewDataPath("Save0.json", "{ \"peonID\": \"pc-peon\", \"autoSaveData\": { \"seed\": 77, \"zone\": \"zone-lobby\", \"timer\": 12, \"hp\": 6, \"gold\": 55 } }");
			Scenes.Room("TitleRoom");
			Scenes.Room("LobbyRoom");
			Game game = TestGame.Boot(data);
			TestGame.RunUntil(() => game.Simulation.Zone.CurrentRoom != null && !game.Simulation.IsPaused);
			Assert.True(GameData.Instance.Load(0));

			Scenes.Load(game, game.StartingZone);
			game.Simulation.SpawnAvatars();
			InventoryExt inventory = game.Simulation.GetPlayerByIndex(0).Avatar.GetExtension<InventoryExt>();
			Assert.Equal(55, inventory.GetResource(GameData.Instance.GoldResource));
		}

		[Fact]
		public void AnAutoSaveIsKeptPerModeAndGameOverClearsThatModesOne()
		{
			Game game = Scenes.Boot();
			GameData gameData = GameData.Instance;
			gameData.Load(1);
			game.Mode = Game.GameMode.Story;
			game.Simulation.SpawnAvatars();
			TestGame.Frames(1);
			InventoryExt inventory = game.Simulation.GetPlayerByIndex(0).Avatar.GetExtension<InventoryExt>();
			inventory.SetResource(gameData.GoldResource, 42);
			Scenes.Room("MineRoom");
			ZoneData mine = Scenes.Zone("Mine", ZoneData.ZoneLayoutType.Fixed, new[] { "MineRoom" });
			Startup.Set(mine, "m_loadBehavior", ZoneData.LoadBehaviorType.AutoSave);
			Scenes.Load(game, mine);
			// The mine's AutoSave load behaviour shows the auto-save popup on arrival.
			Assert.Contains(Object.FindObjectsOfType<Popup>(), popup => popup.name.StartsWith("AutoSavePopup"));
			game.Simulation.MasterSeed = 1234;
			// Saved under Rogue with seed 1234 and 42 gold. Refreshing and reloading slot 1 then
			// reads it back from disk.
			gameData.AutoSave(game.Simulation, Game.GameMode.Rogue);
			gameData.RefreshSaveData();
			gameData.Load(1);
			Assert.True(gameData.ActiveSaveData.AutoSaveData.IsValid);
			Assert.Equal(1234, gameData.ActiveSaveData.AutoSaveData.seed);
			Assert.Equal(42, gameData.ActiveSaveData.AutoSaveData.gold);

			game.Mode = Game.GameMode.Rogue;
			gameData.SetUpgradeValue(Upgrade.othermine_count, 3);
			inventory.SetResource(gameData.ThoriumResource, 5);
			// Game over in Rogue resets othermine_count. It leaves a valid auto-save with a new
			// seed, the 5 thorium held at that moment, and the simulation's current seed.
			game.GameOver(false);
			Assert.Equal(0, gameData.GetUpgradeValue(Upgrade.othermine_count));
			GameData.AutoSaveData story = gameData.ActiveSaveData.AutoSaveData;
			Assert.True(story.IsValid);
			Assert.NotEqual(1234, story.seed);
			Assert.Equal(5, story.thorium);
			Assert.Equal(story.seed, game.Simulation.MasterSeed);

			game.Mode = Game.GameMode.Story;
			game.State = Game.GameState.Playing;
			// After a game over in Story and a reload, no valid auto-save remains.
			game.GameOver(false);
			gameData.RefreshSaveData();
			gameData.Load(1);
			Assert.False(gameData.ActiveSaveData.AutoSaveData.IsValid);
		}
	}
}
