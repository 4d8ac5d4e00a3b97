/*
 * Exercises the game's meta layer: achievements, stats, chat presence, bug and crash reports, the
 * cheats console, the credits zone and the launcher. Most tests boot a game, often into save slot
 * 0 with a one-line alliance table. Where the game would talk to a platform, a test asserts which
 * handler boot left in the manager's private field and swaps in a fake that records what it is
 * given. Results are then read from those fakes, from private fields fetched by reflection, and
 * from Unity's log, with frames stepped through the TestGame helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BehaviorDesigner.Runtime;
using BugSplat;
using Landetor.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Landetor.Tests
{
	/// <summary>
	/// Achievements and stats, chat presence, bug and crash reports, and the launcher.
	/// </summary>
	public class MetaTests
	{
		/// <summary>
		/// Steam is off, so the managers hold the game's Null handlers; the tests put a handler in
		/// their place that keeps what it is given, as a platform would.
		/// </summary>
		class KeptAchievements : IAchievementHandler
		{
			/// <summary>
			/// Keys in the order they were completed. Nothing removes duplicates, so an achievement
			/// completed twice shows up twice, and the boss test relies on that to prove a single
			/// unlock.
			/// </summary>
			public List<string> Completed = new List<string>();
			public bool IsReady { get { return true; } }
			public bool Clear() { Completed.Clear(); return true; }
			public bool GetAchievementComplete(string key, out bool complete) { complete = Completed.Contains(key); return true; }
			public bool SetAchievementComplete(string key, bool complete) { if (complete) Completed.Add(key); else Completed.Remove(key); return true; }
			public string GetAchievementDisplayName(string key) { return key; }
			public string GetAchievementDescription(string key) { return key; }
		}

		class KeptStats : IStatsHandler
		{
			/// <summary>
			/// Float values are truncated to int on set and widened back on get, so only whole
			/// numbers survive a round trip. A missing key reads as zero through either getter.
			/// </summary>
			public Dictionary<string, int> Values = new Dictionary<string, int>();
			public bool IsReady { get { return true; } }
			public bool Clear() { Values.Clear(); return true; }
			public bool GetValue(string key, out int value) { Values.TryGetValue(key, out value); return true; }
			public bool GetValue(string key, out float value) { value = Values.TryGetValue(key, out int v) ? v : 0; return true; }
			public bool SetValue(string key, int value) { Values[key] = value; return true; }
			public bool SetValue(string key, float value) { Values[key] = (int)value; return true; }
		}

		/// <summary>
		/// Keeps the presence lines and the primary image it is given, as a chat client would show them.
		/// </summary>
		class KeptPresence : IChatHandler
		{
			public string State;
			public string Secondary;
			public string Image;
			public void Process() { }
			public void Shutdown() { }
			public void ClearPresence() { }
			public void SetPresenceStatePrimary(string state) { State = state; }
			public void SetPresenceStateSecondary(string state) { Secondary = state; }
			public void SetPresenceImagePrimary(string imageTag, string tooltip) { Image = imageTag; }
			public void SetPresenceImageSecondary(string imageTag, string tooltip) { }
		}

		class Log : IDisposable
		{
			/// <summary>
			/// Every message's condition text, in arrival order. Exceptions also keep their stack
			/// trace, so a test can search them for a component name.
			/// </summary>
			public List<string> Lines = new List<string>();
			public List<string> Exceptions = new List<string>();

			/// <summary>
			/// Subscribes as soon as it is built, so it must be disposed, as the using blocks here
			/// do. Otherwise it keeps collecting messages from later tests.
			/// </summary>
			public Log() { Application.logMessageReceived += OnLog; }

			void OnLog(string condition, string stackTrace, LogType type)
			{
				Lines.Add(condition);
				if (type == LogType.Exception)
				{
					Exceptions.Add(condition + "\n" + stackTrace);
				}
			}

			public void Dispose() { Application.logMessageReceived -= OnLog; }
		}

		static object Field(object target, string name)
		{
			// Looks up a non-public instance field on the object's runtime type. A name that is
			// not found makes GetField return null, and the GetValue call then throws.
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>
		/// Swaps the manager's handler, after checking that Steam being off gave it the Null one.
		/// </summary>
		static void Replace<TNull>(object manager, object handler)
		{
			// Fails at once if boot left some other handler in place, so a test cannot record into
			// a fake that the manager is not using.
			Assert.IsType<TNull>(Field(manager, "mHandler"));
			Startup.Set(manager, "mHandler", handler);
		}

		/// <summary>
		/// The player's avatar, or a foe from a prefab kept outside the scene.
		/// </summary>
		static Entity Spawn(string name, AllianceManager.Team team, string tag = null)
		{
			// Team1 gets the Peon avatar prefab as it is. Any other team gets a new GameObject
			// holding a bare Entity, with its team and optional tag set by reflection. That object
			// is left inactive, so only the spawned copy takes part in the simulation.
			Entity prefab = Resources.Load<Entity>("Entities/Avatars/Peon");
			if (team != AllianceManager.Team.Team1)
			{
				GameObject go = new GameObject(name);
				go.SetActive(false);
				prefab = go.AddComponent<Entity>();
				Startup.Set(prefab, "m_team", team);
				if (tag != null)
				{
					Startup.Set(prefab, "m_tags", new List<Tag> { tag });
				}
			}
			return Game.Instance.Simulation.SpawnEntity(prefab, Vector3.zero, Quaternion.identity);
		}

		static void Kill(Entity killer, Entity killee)
		{
			// The killer is set before Alive goes false, so it is already in place when the death
			// is handled.
			killee.KillerSource = killer;
			killee.Alive = false;
		}

		/// <summary>
		/// Boots into a fresh slot, with the scene's team table: the player's team against the
		/// enemies'.
		/// </summary>
		static Game BootIntoSlot(string data = null)
		{
			Game game = TestGame.Boot(data);
			// Loads save slot 0, so GameData has an active slot before the tests read and write
			// upgrade values.
			GameData.Instance.Load(0);
			// Replaces the scene's alliances with a single Team1-against-Team2 hostile entry.
			// Team3 has no entry at all, which the kill-stats test relies on.
			Startup.Set(game.AllianceManager, "m_alliances", new List<AllianceManager.TeamAlliance>
			{
				new AllianceManager.TeamAlliance { team1 = AllianceManager.Team.Team1, team2 = AllianceManager.Team.Team2, alliance = AllianceManager.Alliance.Hostile },
			});
			return game;
		}

		[Fact]
		public void TheAllBossesAchievementIsUnlockedOnceWhenTheBossCountReachesFour()
		{
			Game game = BootIntoSlot();
			KeptAchievements achievements = new KeptAchievements();
			Replace<NullAchievementHandler>(game.AchievementManager, achievements);
			Assert.Contains(game.AchievementManager.Achievements, a => a.Key == "ach_all_bosses");

			Entity hero = Spawn("Peon", AllianceManager.Team.Team1);
			// The bosses alternate tags: i = 0, 2 and 4 get one tag, and i = 1 and 3 get the
			// other. The completed count must stay 0 through the third kill and become 1 at the
			// fourth (i = 3). The fifth kill must not add a second entry.
			for (int i = 0; i < 5; i++)
			{
				Kill(hero, Spawn("Boss", AllianceManager.Team.Team2, i % 2 == 0 ? "selt" : "shadowlord"));
				Assert.Equal(i < 3 ? 0 : 1, achievements.Completed.Count);
			}

			Assert.Equal(new[] { "ach_all_bosses" }, achievements.Completed);
			// The upgrade counter keeps counting past the threshold: five kills give 5, though the
			// achievement fired only once.
			Assert.Equal(5, GameData.Instance.GetUpgradeValue(Upgrade.boss_kill_count));
		}

		[Fact]
		public void DyingWithTheShippedElixirInTheBeltEarnsTheElixirAchievement()
		{
			Game game = Kit.Boot();
			KeptAchievements achievements = new KeptAchievements();
			Replace<NullAchievementHandler>(game.AchievementManager, achievements);
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			avatar.GetExtension<InventoryExt>().AddPotionSlot();
			ItemData elixir = Resources.Load<ItemData>("Data/Items/Potions/Elixir");
			Entity item = ItemExt.ScatterItem(GameData.Instance.GetItemTemplate(elixir), elixir, Vector3.zero);
			Assert.True(item.GetExtension<ItemExt>().Pickup(avatar, false, InventoryExt.slot_potion));
			// Two frames let the pickup settle. Holding the elixir alone must not earn the
			// achievement.
			TestGame.Frames(2);
			Assert.DoesNotContain("ach_elixir", achievements.Completed);

			HealthExt health = avatar.GetExtension<HealthExt>();
			// Direct damage equal to MaxHP takes the avatar to zero. After two more frames the
			// game must be over and the achievement recorded.
			health.ChangeHP(null, null, HealthExt.DamageType.Direct, true, -health.MaxHP, out int result);
			TestGame.Frames(2);

			Assert.Equal(Game.GameState.GameOver, game.State);
			Assert.Contains("ach_elixir", achievements.Completed);
		}

		[Fact]
		public void StatsManagerCountsHostileKillsOnly()
		{
			Game game = BootIntoSlot();
			KeptStats stats = new KeptStats();
			Replace<NullStatsHandler>(game.StatsManager, stats);

			Entity hero = Spawn("Peon", AllianceManager.Team.Team1);
			Kill(hero, Spawn("Goblin", AllianceManager.Team.Team2));
			Kill(hero, Spawn("Goblin", AllianceManager.Team.Team2));
			// Team3 has no entry in the table BootIntoSlot sets, so this kill is not counted as
			// hostile and the total stays at the two goblins.
			Kill(hero, Spawn("Chicken", AllianceManager.Team.Team3));

			Assert.Equal(2, game.StatsManager.Stats.Find(s => s.Key == "stat_enemies_killed").IntValue);
		}

		static ExtendedExternalBehaviorTree Tree(BehaviorDesigner.Runtime.Tasks.Task root)
		{
			// Makes the given task the root of a fresh external tree, so a single stat task can be
			// run through the game's behavior tree runner.
			ExtendedExternalBehaviorTree tree = ScriptableObject.CreateInstance<ExtendedExternalBehaviorTree>();
			tree.BehaviorSource.RootTask = root;
			return tree;
		}

		[Fact]
		public void StatTasksSetAStatAndSetStatMaxOnlyRaisesIt()
		{
			Game game = BootIntoSlot();
			KeptStats stats = new KeptStats();
			Replace<NullStatsHandler>(game.StatsManager, stats);
			StatData popcorn = Resources.Load<StatData>("Data/StatData/stat_max_popcorn");

			// SetStatMax with 5 and then 3 leaves 5, because 3 is lower. SetStat with "+=" and 2
			// then takes it to 7. The stat is read from the loaded asset itself.
			foreach (int value in new[] { 5, 3 })
			{
				game.BehaviorTreeRunner.Run(Tree(new SetStatMax().With("m_stat", popcorn).With("m_value", value)), null, null);
			}
			Assert.Equal(5, popcorn.IntValue);
			game.BehaviorTreeRunner.Run(Tree(new SetStat().With("m_stat", popcorn).With("m_operator", "+=").With("m_value", 2)), null, null);
			Assert.Equal(7, popcorn.IntValue);
		}

		[Fact]
		public void WithoutADiscordClientChatPresenceIsOffAndTheGameGoesOn()
		{
			using (Log log = new Log())
			{
				Game game = TestGame.Boot();
				// Both the chat client's status line and a later startup line must reach the log,
				// showing that boot carried on without a chat client.
				Assert.Contains("NotRunning", log.Lines);
				Assert.Contains("Initializing Stats", log.Lines);
				object handler = Field(game.ChatManager, "mHandler");
				Assert.IsType<DiscordChatHandler>(handler);
				// The Discord handler stays in place but uninitialized, so its calls must not
				// fail.
				Assert.False((bool)Field(handler, "mInitialized"));

				// The presence strings are built from the zone and the avatar, then go nowhere.
				TestGame.RunUntil(() => game.Simulation.Zone.Data == game.TitleZone);
				// With the title zone loaded, a zone-load event and then a game-over event are
				// fired by hand. Ten frames later, no logged exception may mention Chat.
				game.Simulation.FireEvent(new SimulationEvent.ZoneLoadComplete(game.Simulation.Zone));
				game.Simulation.FireEvent(new SimulationEvent.GameOver(false));
				TestGame.Frames(10);
				Assert.DoesNotContain(log.Exceptions, e => e.Contains("Chat"));
			}
		}

		[Fact]
		public void TheLobbyIsNamedOnTheMiniMapAndInThePresenceAndADeathGetsAFlavorLine()
		{
			Game game = Scenes.Boot();
			GameData.Instance.Load(0);
			KeptPresence presence = new KeptPresence();
			// Here boot leaves the Discord handler, not a Null one, so that is the type checked
			// before the swap.
			Replace<DiscordChatHandler>(game.ChatManager, presence);
			Scenes.Room("LobbyRoom");
			Scenes.Load(game, Resources.Load<ZoneData>("Data/ZoneData/Lobby"));
			Assert.Equal("In the lobby", presence.State);
			Assert.Equal("lobby", presence.Image);
			// The minimap name and the presence line both come from the same lobby load.
			Assert.Equal("Lobby 1", game.Hud.MiniMap.transform.Find("ZoneNameText").GetComponent<LocalizedText>().Text);

			game.Simulation.SpawnAvatars();
			HealthExt health = game.Simulation.GetPlayerByIndex(0).Avatar.GetExtension<HealthExt>();
			health.ChangeHP(null, null, HealthExt.DamageType.Direct, true, -health.MaxHP, out int result);
			// The state is set to Playing before GameOver(false) is called. Once the stats popup
			// appears, within 120 frames, its death summary may be either of the two lines.
			game.State = Game.GameState.Playing;
			game.GameOver(false);
			StatsPopup stats = null;
			TestGame.RunUntil(() => (stats = UnityEngine.Object.FindObjectOfType<StatsPopup>()) != null, 120);
			Assert.Contains(stats.transform.Find("DeathSummary").GetComponent<LocalizedText>().Text, new[] { "The mine claims another peon.", "The gold stays buried." });
		}

		[Fact]
		public void AGameOverShowsItsLineAndTheGoldCollectedInThePresence()
		{
			Game game = BootIntoSlot();
			KeptPresence presence = new KeptPresence();
			Replace<DiscordChatHandler>(game.ChatManager, presence);
			// gold_retained feeds the presence's second line: 12 gives "12 gold collected".
			GameData.Instance.SetUpgradeValue(Upgrade.gold_retained, 12);

			// The presence fake is filled while the event is fired, so no frames need to pass.
			game.Simulation.FireEvent(new SimulationEvent.GameOver(false));
			Assert.Equal("Game Over", presence.State);
			Assert.Equal("game_over", presence.Image);
			Assert.Equal("12 gold collected", presence.Secondary);
		}

		[Fact]
		public void ABugReportGathersTheSaveAndLogsFailsToSendAndStillClosesAsSubmitted()
		{
			string data = TestGame.NewDataPath();
			Game game = BootIntoSlot(data);
			// Writes Save0.json and a Player.log into the data path, so the report has both files
			// to attach.
			GameData.Instance.ActiveSaveData.Save();
			File.WriteAllText(Path.Combine(data, "Player.log"), "a line of the log");

			using (Log log = new Log())
			{
				Popup popup = game.PopupManager.CreatePopup(Resources.Load<Popup>("UI/Popups/BugReport/BugReportPopup"), null, null, Vector3.zero);
				// The comment text is typed and Submit is clicked. The first LocalizedText in the
				// popup is the one that later reads "Submitted!".
				popup.GetComponentInChildren<TMP_InputField>().text = "The door would not open.";
				LocalizedText submitText = popup.GetComponentInChildren<LocalizedText>();
				popup.transform.Find("Submit").GetComponent<UIButton>().DoClick();

				TestGame.RunUntil(() => submitText.Text == "Submitted!");
				List<string> sections = new List<string>();
				// mForm holds the multipart sections. Each is flattened to name=UTF-8 text, so the
				// assertions can match the fields, including the log attached as Base64.
				foreach (UnityEngine.Networking.IMultipartFormSection section in (IList)Field(popup, "mForm"))
				{
					sections.Add(section.sectionName + "=" + System.Text.Encoding.UTF8.GetString(section.sectionData));
				}
				Assert.Contains("usercomments=The door would not open.", sections);
				Assert.Contains("user=Unknown User", sections);
				Assert.Contains("fileName2=Save0.json", sections);
				Assert.Contains("fileName3=Player.log", sections);
				Assert.Contains("optFile3=" + Convert.ToBase64String(File.ReadAllBytes(Path.Combine(data, "Player.log"))), sections);
				// The upload must not report success here. Even so, the popup reaches "Submitted!"
				// and then closes itself within 300 frames.
				Assert.DoesNotContain("BugReport upload complete!", log.Lines);

				TestGame.RunUntil(() => popup == null, 300);
			}
		}

		static IEnumerator Crash()
		{
			// Yields once, so the crash happens inside a coroutine on a later frame rather than
			// during the test's own call.
			yield return null;
			Game.Instance.Crash();
		}

		[Fact]
		public void ACrashShowsTheReporterWhichHandsBugSplatTheReportAndQuits()
		{
			string data = TestGame.NewDataPath();
			Game game = BootIntoSlot(data);
			GameData.Instance.ActiveSaveData.Save();

			CrashReporter reporter = UnityEngine.Object.FindObjectOfType<CrashReporter>();
			GameObject content = reporter.transform.Find("Content").gameObject;
			TMP_InputField email = content.transform.Find("Email").GetComponent<TMP_InputField>();
			BugSplatApiClient client = reporter.GetComponent<BugSplatApiClient>();
			Assert.False(content.activeSelf);

			game.StartCoroutine(Crash());
			TestGame.Frames(2);
			// After two frames the reporter's content is showing and the Game object is destroyed,
			// which Unity's equality reports as == null. The crash counter reads 1.
			Assert.True(content.activeSelf);
			Assert.True(game == null);
			Assert.Equal(1, GameData.Instance.GetUpgradeValue(Upgrade.crash_count));

			email.text = "player@example.com";
			reporter.OnSendClicked();
			// Sending must lead to the host quitting within 10 frames. The BugSplat client is then
			// complete but not successful, and the typed email is kept in GameData.
			TestGame.RunUntil(() => Host.HasQuit, 10);

			Report report = (Report)Field(reporter, "mReport");
			Assert.Equal("Exception: Forced Crash!", report.condition);
			Assert.Equal("1.0", report.version);
			Assert.Equal("player@example.com", report.userEmail);
			Assert.Contains(report.files, f => f.name == "Save0.json");
			Assert.True(client.Complete);
			Assert.False(client.Succeeded);
			Assert.Equal("player@example.com", GameData.Instance.EmailAddress);
		}

		/// <summary>
		/// The Cheats popup as its scene holds it: a canvas with the panel, the list templates and
		/// the readouts its Update fills.
		/// </summary>
		static Cheats LayOutCheats()
		{
			// The object is built inactive, so Cheats does not wake until every reference below is
			// set and SetActive(true) runs.
			GameObject go = new GameObject("Cheats");
			go.SetActive(false);
			go.AddComponent<RectTransform>();
			go.AddComponent<Canvas>();
			Cheats cheats = go.AddComponent<Cheats>();
			GameObject content = Startup.Add<RectTransform>(go, "Content").gameObject;
			Startup.Set(cheats, "m_content", content);
			Startup.Set(cheats, "m_cheatListItemTemplate", Startup.Add<CheatListItem>(content, "CheatTemplate"));
			AchievementListItem achievementTemplate = Startup.Add<AchievementListItem>(content, "AchievementTemplate");
			Startup.Set(achievementTemplate, "m_icon", Startup.Add<Image>(achievementTemplate.gameObject, "Icon"));
			Startup.Set(cheats, "m_achievementListItemTemplate", achievementTemplate);
			Startup.Set(cheats, "m_statListItemTemplate", Startup.Add<StatListItem>(content, "StatTemplate"));
			Startup.Set(cheats, "m_itemList", Startup.Add<GridLayoutGroup>(content, "Items"));
			Startup.Set(cheats, "m_zoneDropdown", Startup.Add<UIDropdown>(content, "Zones"));
			Startup.Set(cheats, "m_invulnerableToggle", Startup.Add<UIButton>(content, "Invulnerable"));
			Startup.Set(cheats, "m_damageToggle", Startup.Add<UIButton>(content, "Damage"));
			Startup.Set(cheats, "m_frameCountText", Startup.Add<LocalizedUIText>(content, "FrameCount"));
			Startup.Set(cheats, "m_modiferText", Startup.Add<TextMeshProUGUI>(content, "Modifiers"));
			Startup.Set(cheats, "m_resourceModifierText", Startup.Add<TextMeshProUGUI>(content, "ResourceModifiers"));
			Startup.Set(cheats, "m_demonText", Startup.Add<TextMeshProUGUI>(content, "Demon"));
			go.SetActive(true);
			return cheats;
		}

		[Fact]
		public void TheCheatsConsoleOpensOnItsKeyAndUnlocksAnAchievementFromItsTab()
		{
			Game game = BootIntoSlot();
			KeptAchievements achievements = new KeptAchievements();
			Replace<NullAchievementHandler>(game.AchievementManager, achievements);
			Cheats cheats = LayOutCheats();
			GameObject content = cheats.transform.Find("Content").gameObject;
			// After one frame the panel is hidden. Holding the console button for one frame and
			// then releasing it opens the panel.
			TestGame.Frames(1);
			Assert.False(content.activeSelf);

			Rewired.ReInput.players.SystemPlayer.SetButton(RewiredConsts.Action.system_console, true);
			TestGame.Frames(1);
			Rewired.ReInput.players.SystemPlayer.SetButton(RewiredConsts.Action.system_console, false);
			Assert.True(content.activeSelf);

			// The tab's UserData picks the list. Selecting it fills Items with one row per
			// achievement, and clicking the elixir row completes only that achievement in the
			// fake.
			UIButton tab = Startup.Add<UIButton>(content, "AchievementsTab");
			tab.UserData = "achievements";
			cheats.TabSelected(tab);
			AchievementListItem[] items = cheats.transform.Find("Content/Items").GetComponentsInChildren<AchievementListItem>();
			Assert.Equal(game.AchievementManager.Achievements.Count, items.Length);
			cheats.Click(Array.Find(items, item => ((AchievementData)item.Data).Key == "ach_elixir"));
			Assert.Equal(new[] { "ach_elixir" }, achievements.Completed);

			// MaxDemon's value shows in the Demon readout after the next frame.
			cheats.MaxDemon();
			TestGame.Frames(1);
			Assert.Equal("Demon:\n100", content.transform.Find("Demon").GetComponent<TextMeshProUGUI>().text);
		}

		[Fact]
		public void TheCreditsFallWithDebrisUntilConfirmSkipsToTheNextZone()
		{
			Game game = Scenes.Boot();
			GameObject debris = new GameObject("Debris");
			debris.AddComponent<Entity>();
			// The callback fits the credits room before it loads. The group's encounters are
			// cleared and the credits encounter added as the only one, with weight 1.
			Scenes.Room("CreditsRoom", (root, plain) =>
			{
				// The credits room holds the credits encounter with its context, the peon, a
				// debris marker and the debris template.
				EncounterGroup group = root.GetComponentInChildren<EncounterGroup>();
				CreditsEncounter credits = Startup.Add<CreditsEncounter>(group.gameObject, "Credits");
				credits.gameObject.AddComponent<CreditsContext>();
				Startup.Set(credits, "m_guid", "credits-encounter");
				Startup.Set(credits, "m_stage", "");
				Startup.Set(credits, "m_autoSpawn", (Encounter.AutoSpawnType)0);
				Startup.Set(credits, "m_enemies", new List<Entity>());
				Startup.Set(credits, "m_prohibitedEnemies", new List<Entity>());
				Startup.Set(credits, "m_peon", Startup.Add<Entity>(root, "Peon"));
				Startup.Set(credits, "m_debrisPrefab", debris.GetComponent<Entity>());
				Startup.Set(credits, "m_markers", new List<Transform> { Startup.Add<Transform>(root, "Marker") });
				group.Encounters.Clear();
				group.Encounters.Add(new EncounterData { weight = 1, encounter = credits });
			});
			ZoneData creditsZone = Resources.Load<ZoneData>("Data/ZoneData/Credits");
			Zone zone = Scenes.Load(game, creditsZone);
			Room room = zone.CurrentRoom;
			Transform peon = room.transform.Find("Peon");
			Assert.IsType<CreditsEncounter>(room.Encounter);

			List<string> debrisEvents = new List<string>();
			// Listeners record every spawn and destroy by entity name.
			game.Simulation.RegisterEvent(SimulationEvent.EventType.EntitySpawned, e => debrisEvents.Add("spawned " + ((SimulationEvent.EntitySpawned)e).Target.name));
			game.Simulation.RegisterEvent(SimulationEvent.EventType.EntityDestroyed, e => debrisEvents.Add("destroyed " + ((SimulationEvent.EntityDestroyed)e).Target.name));
			float start = peon.localPosition.z;
			// Over 600 frames the peon must move about 5 units toward negative z. The range 4.9 to
			// 5.1 allows for frame timing.
			TestGame.Frames(600);
			Assert.InRange(start - peon.localPosition.z, 4.9f, 5.1f);
			// Debris falls at random intervals, from the room's activation on, so the first piece may
			// already be falling when the events are watched.
			Assert.Contains("spawned Debris", debrisEvents);
			Assert.Contains("destroyed Debris", debrisEvents);

			Rewired.Player input = game.Simulation.Players[0].Input;
			// Confirm is held for a single frame. The test then waits until the title zone is
			// loaded and has a current room.
			input.SetButton(RewiredConsts.Action.menu_confirm, true);
			TestGame.Frames(1);
			input.SetButton(RewiredConsts.Action.menu_confirm, false);
			TestGame.RunUntil(() => game.Simulation.Zone.Data == game.TitleZone && game.Simulation.Zone.CurrentRoom != null);
		}

		[Fact]
		public void TheLauncherLoadsStartupAndWithoutTheSteamDllTheGameRunsUnflagged()
		{
			// Host is reset and given a new data path, and the Startup scene is registered to be
			// built in code, so the launcher has a scene to load.
			Host.Reset();
			Host.DataPath = TestGame.NewDataPath();
			Host.RegisterScene("Startup", scene => Startup.Build());
			// The Steam DLL must be absent, which leaves sSketchy false once the game is up.
			Assert.False(File.Exists(Path.Combine(Application.dataPath, "Plugins", "steam_api64.dll")));

			// The launcher is built inactive, so it does not start until its videos, audio events
			// and loading objects are all assigned.
			GameObject go = new GameObject("Launcher");
			go.SetActive(false);
			Launcher launcher = go.AddComponent<Launcher>();
			Startup.Set(launcher, "m_video1", Startup.Add<VideoPlayer>(go, "Video1"));
			Startup.Set(launcher, "m_audio1", "event:/Launch/Splash1");
			Startup.Set(launcher, "m_video2", Startup.Add<VideoPlayer>(go, "Video2"));
			Startup.Set(launcher, "m_audio2", "event:/Launch/Splash2");
			GameObject indicator = new GameObject("LoadingIndicator");
			Startup.Set(launcher, "m_loadingIndicator", indicator);
			Startup.Set(launcher, "m_loadingText", new GameObject("LoadingText"));

			using (Log log = new Log())
			{
				go.SetActive(true);
				// Waits up to 900 frames for a log line beginning "Startup took".
				TestGame.RunUntil(() => log.Lines.Exists(l => l.StartsWith("Startup took")), 900);
			}
			// Afterwards the loading indicator is active, the game reports Complete, and it lives
			// in the Startup scene with version "1.0".
			Assert.True(indicator.activeSelf);
			Assert.Equal(Game.LoadStatusType.Complete, Game.Instance.LoadStatus);
			Assert.Equal("Startup", Game.Instance.gameObject.scene.name);
			Assert.False(Game.sSketchy);
			Assert.Equal("1.0", Game.Instance.Version);
		}
	}
}
