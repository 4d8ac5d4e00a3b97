/*
 * Tests loading zones and moving between their rooms. It covers random and fixed layouts with
 * their neighbours and doors, layout retries, camera follow and shake, encounters that close
 * doors, and the seeded pick of a next floor. Each test boots, registers room scenes with
 * Scenes.Room, then loads a ZoneData built by Scenes.Zone. It drives frames until the state under
 * test settles. Step turns a grid direction into a one-cell offset, so a link's two rooms can be
 * checked against each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Landetor.Example;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	public class ZoneTests
	{
		[Fact]
		public void AGeneratedZoneGetsPositionsNeighboursAndDoorsAndAMoveChangesTheCurrentRoom()
		{
			Game game = Scenes.Boot();
			Scenes.Room("GenStart");
			Scenes.Room("GenHall");
			Scenes.Room("GenEnd");
			// Record yields a live list that collects the named event types in the order they are
			// raised.
			List<SimulationEvent.EventType> events = Scenes.Record(game, SimulationEvent.EventType.ZoneLoadBegin, SimulationEvent.EventType.ZoneLoadComplete, SimulationEvent.EventType.RoomChanged);

			Zone zone = Scenes.Load(game, Scenes.Zone("Generated", ZoneData.ZoneLayoutType.Random, new[] { "GenStart", "GenHall", "GenEnd" }));

			Assert.Equal(new[] { "GenStart", "GenHall", "GenEnd" }, zone.Rooms.Select(room => room.name));
			// No two rooms may share a grid cell.
			Assert.Equal(3, zone.Rooms.Select(room => room.Position).Distinct().Count());
			Assert.Same(zone.Rooms[0], zone.CurrentRoom);
			foreach (Room room in zone.Rooms)
			{
				Assert.NotEmpty(room.Neighbors);
				// A room's grid cell maps to its local position at 32 per x and 18 per y on the z
				// axis. For example, cell (1, -1) lies at (32, 0, -18).
				Assert.Equal(new Vector3(room.Position.x * 32, 0, room.Position.y * 18), room.transform.localPosition);
				foreach (KeyValuePair<Direction, Room> pair in room.Neighbors)
				{
					// A link must be one cell long and point both ways. For example, a room at
					// (0,0) with an East neighbour at (1,0) gives Step((1,0), West) = (0,0), and
					// the neighbour's West entry is the room.
					Assert.Equal(room.Position, Step(pair.Value.Position, pair.Key.Opposite()));
					Assert.Same(room, pair.Value.Neighbors[pair.Key.Opposite()]);
					DoorLoader loader = room.GetDoorLoader(pair.Key);
					Assert.Equal(DoorExt.DoorType.Normal, loader.Type);
					Assert.Equal(pair.Key, loader.Door.Direction);
				}
			}

			Direction exit = zone.CurrentRoom.Neighbors.Keys.First();
			Room next = zone.CurrentRoom.Neighbors[exit];
			zone.Move(exit, Zone.RoomMoveType.Pan);
			TestGame.RunUntil(() => !zone.MovingRooms, 120);
			Assert.Same(next, zone.CurrentRoom);
			// After a move, the new current room sits at the world origin.
			Assert.Equal(Vector3.zero, next.transform.position);
			// RoomChanged is raised twice: once while the zone loads, before ZoneLoadComplete, and
			// once for the move.
			Assert.Equal(new[] { SimulationEvent.EventType.ZoneLoadBegin, SimulationEvent.EventType.RoomChanged, SimulationEvent.EventType.ZoneLoadComplete, SimulationEvent.EventType.RoomChanged }, events);
		}

		[Fact]
		public void AFixedZoneKeepsItsLaidOutRoomsStartsAtTheHintedRoomAndWarpsAway()
		{
			Game game = Scenes.Boot();
			Scenes.Room("FixHall", new Vector2Int(0, 0), stage: "FixStage");
			Scenes.Room("FixSide", new Vector2Int(1, 0));
			// FixShop at (3,0) leaves cell (2,0) empty, so it gets no neighbour. With no encounter
			// of its own, it takes one from a tagged group.
			Scenes.Room("FixShop", new Vector2Int(3, 0), ownEncounter: false);
			Host.RegisterScene("FixStage", scene => Startup.Add<Transform>(new GameObject("FixStage"), "Floor"));
			Host.RegisterScene("FixEncounters", scene =>
			{
				EncounterGroup group = new GameObject("Shops").AddComponent<EncounterGroup>();
				Startup.Set(group, "m_tags", "shop");
				Scenes.Encounter(group, "Shop Encounter");
			});
			// The encounter manager is pointed at the one registered scene and re-initialized. Its
			// single group is awaited for at most 10 frames.
			Startup.Set(game.EncounterManager, "m_encounterSceneNames", new List<string> { "FixEncounters" });
			game.StartCoroutine(game.EncounterManager.InitializeAsync());
			TestGame.RunUntil(() => game.EncounterManager.EncounterGroups.Count == 1, 10);

			// Only the third room gets the "shop" tag, matching the group's tag.
			ZoneData data = Scenes.Zone("Fixed", ZoneData.ZoneLayoutType.Fixed, new[] { "FixHall", "FixSide", "FixShop" }, (roomName, i) => Startup.Set(roomName, "m_tags", i == 2 ? "shop" : ""));
			// The "shop" argument picks the shop as the starting room, which is checked below.
			Zone zone = Scenes.Load(game, data, "shop");

			Room hall = zone.Rooms[0], side = zone.Rooms[1], shop = zone.Rooms[2];
			Assert.Equal(new[] { new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(3, 0) }, zone.Rooms.Select(room => room.Position));
			Assert.Equal(new[] { Direction.East }, hall.Neighbors.Keys);
			Assert.Same(hall, side.Neighbors[Direction.West]);
			Assert.Empty(shop.Neighbors);
			Assert.Equal(DoorExt.DoorType.None, shop.GetDoorLoader(Direction.West).Type);
			Assert.Equal("Shop Encounter", shop.Encounter.name);
			Assert.Same(shop.transform, shop.Encounter.transform.parent);
			Assert.Same(shop, zone.CurrentRoom);

			// A warp leaves the old room inactive and shows the new room's stage scene under it.
			zone.Warp(hall, Direction.Up);
			TestGame.RunUntil(() => !zone.MovingRooms, 120);
			Assert.Same(hall, zone.CurrentRoom);
			Assert.False(shop.gameObject.activeSelf);
			Assert.Equal(Vector3.zero, hall.transform.position);
			Assert.True(hall.transform.Find("FixStage/Floor").gameObject.activeInHierarchy);
		}

		[Fact]
		public void AGeneratedLayoutThatCannotPlaceARoomRetriesTenTimesAndLoadsWithoutLinkingIt()
		{
			Game game = Scenes.Boot();
			Scenes.Room("RetryStart");
			// Every exit of RetryWalled is prohibited, so no layout can link it to the start room.
			Scenes.Room("RetryWalled", build: root => Startup.Set(root.GetComponentInChildren<Encounter>(), "m_prohibitedExits", Direction.North | Direction.South | Direction.East | Direction.West));
			int failures = 0;
			// Counts only log messages equal to this exact text.
			Application.LogCallback count = (condition, stackTrace, type) => failures += condition == "Layout failed, trying again!" ? 1 : 0;
			Application.logMessageReceived += count;
			try
			{
				Zone zone = Scenes.Load(game, Scenes.Zone("Walled", ZoneData.ZoneLayoutType.Random, new[] { "RetryStart", "RetryWalled" }, chained: false));
				// Ten failed layouts are expected, after which the zone loads with its rooms
				// unlinked.
				Assert.Equal(10, failures);
				Assert.Equal(2, zone.Rooms.Count);
				Assert.All(zone.Rooms, room => Assert.Empty(room.Neighbors));
			}
			finally
			{
				// Unhooked even on failure, so later tests' logs are not counted here.
				Application.logMessageReceived -= count;
			}
		}

		[Fact]
		public void TheCameraFollowsTheAvatarAcrossAWideRoomUpToItsEdgeAndAShakeSurvivesTheFollow()
		{
			Game game = Scenes.Boot();
			Scenes.Room("WideHall", build: root => Startup.Set(root.GetComponent<Room>(), "m_size", new Vector2(48, 18)));
			Scenes.Load(game, Scenes.Zone("Wide", ZoneData.ZoneLayoutType.Fixed, new[] { "WideHall" }));
			game.Simulation.SpawnAvatars();
			Entity avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			Transform camera = game.Simulation.CameraController.transform;

			avatar.transform.position = new Vector3(5, 0, 2);
			TestGame.Frames(1);
			// The camera follows the avatar's x and keeps z at 0: an avatar at (5,0,2) puts the
			// camera at (5,0,0).
			Assert.Equal(new Vector3(5, 0, 0), camera.position);
			avatar.transform.position = new Vector3(-20, 0, 2);
			TestGame.Frames(1);
			// At x = -20 the camera stops at -8, the edge of the 48-wide room, instead of
			// following.
			Assert.Equal(new Vector3(-8, 0, 0), camera.position);

			// A shake moves the main camera under the rig, which keeps following.
			game.Simulation.CameraController.Shake(1f, 0.5f);
			TestGame.Frames(2);
			Assert.Equal(new Vector3(-8, 0, 0), camera.position);
			// The shake shows only in the main camera's local offset; the rig's position is
			// unchanged.
			Assert.NotEqual(Vector3.zero, Camera.main.transform.localPosition);
		}

		[Fact]
		public void ADoorMoveWithTheAvatarFinishesInTheNextRoom()
		{
			Game game = Scenes.Boot();
			Scenes.Room("DoorHall");
			Scenes.Room("DoorSide", new Vector2Int(1, 0));
			Zone zone = Scenes.Load(game, Scenes.Zone("Doors", ZoneData.ZoneLayoutType.Fixed, new[] { "DoorHall", "DoorSide" }));
			game.Simulation.SpawnAvatars();
			// One frame lets the spawned avatar settle before the door move.
			TestGame.Frames(1);

			zone.Move(Direction.East, Zone.RoomMoveType.Pan);
			TestGame.RunUntil(() => !zone.MovingRooms, 120);
			Assert.Same(zone.Rooms[1], zone.CurrentRoom);
			Assert.False(game.Simulation.IsPaused);
		}

		[Fact]
		public void AnEncounterSpawnsTheShippedEnemiesWhoCloseTheDoorsUntilTheyDie()
		{
			Game game = Scenes.Boot();
			List<Entity> enemies = new List<Entity> { Resources.Load<Entity>("Entities/Dynamic/Enemies/Goblin"), Resources.Load<Entity>("Entities/Dynamic/Enemies/Bat") };
			Scenes.Room("FoeHall", (root, encounter) => Startup.Set(encounter, "m_enemies", enemies));
			Scenes.Room("FoeSide", new Vector2Int(1, 0));
			List<SimulationEvent.EventType> events = Scenes.Record(game, SimulationEvent.EventType.DoorClosing, SimulationEvent.EventType.DoorOpening, SimulationEvent.EventType.EncounterEnd);
			// The state is set to Playing before the load, so the encounter runs when the first
			// room opens.
			game.State = Game.GameState.Playing;
			ZoneData data = Scenes.Zone("Foes", ZoneData.ZoneLayoutType.Fixed, new[] { "FoeHall", "FoeSide" }, (roomName, i) => Startup.Set(roomName, "m_difficulty", Room.DifficultyType.Hard));
			// Only the third weight is non-zero. The test then expects both shipped enemy types,
			// one of each.
			Startup.Set(data, "m_enemyTypeCountWeights", new List<int> { 0, 0, 1 });
			Zone zone = Scenes.Load(game, data);
			TestGame.Frames(1);

			List<Entity> foes = game.Simulation.Team2.ToList();
			Assert.Equal(new[] { "Bat", "Goblin" }, foes.Select(foe => foe.Data.name).OrderBy(name => name));
			Assert.Equal(Room.DoorStateType.Closed, zone.CurrentRoom.DoorState);
			foreach (Entity foe in foes)
			{
				HealthExt health = foe.GetExtension<HealthExt>();
				// Taking away MaxHP empties each foe's health.
				health.ChangeHP(null, null, HealthExt.DamageType.Direct, true, -health.MaxHP, out int result);
			}
			// Waits up to 10 frames for the closing, the end and the opening events.
			TestGame.RunUntil(() => events.Count == 3, 10);
			Assert.Empty(game.Simulation.Team2);
			Assert.Equal(Room.DoorStateType.Open, zone.CurrentRoom.DoorState);
			Assert.Equal(new[] { SimulationEvent.EventType.DoorClosing, SimulationEvent.EventType.EncounterEnd, SimulationEvent.EventType.DoorOpening }, events);
		}

		[Fact]
		public void AnOtherMineFloorWithNoNextZoneSetPicksTheShippedFloorAfterItInTheSeedsGroup()
		{
			Game game = Scenes.Boot();
			ZoneData first = Resources.Load<ZoneData>("Data/ZoneData/OtherMine/OtherMine1");
			HashSet<string> picked = new HashSet<string>();
			// Seeds 0 to 7 are tried.
			for (int seed = 0; seed < 8; seed++)
			{
				game.Simulation.MasterSeed = seed;
				ZoneData next = first.NextZone;
				// A second NextZone read under the same seed must give the same floor.
				Assert.Equal(next.guid, first.NextZone.guid);
				Assert.Equal(Game.GameMode.Rogue, next.Mode);
				Assert.Equal(first.ZoneNumber + 1, next.ZoneNumber);
				Assert.Equal(first.FloorNumber + 1, next.FloorNumber);
				Assert.NotNull(GameData.Instance.GetZoneData(next.guid));
				picked.Add(next.guid);
			}
			// Across the eight seeds, more than one floor must be picked.
			Assert.True(picked.Count > 1);
		}

		/// <summary>
		/// North is +y and East is +x on the grid. Any other direction, Up for one, leaves the
		/// position unchanged.
		/// </summary>
		static Vector2Int Step(Vector2Int position, Direction direction)
		{
			switch (direction)
			{
				case Direction.North: return position + Vector2Int.up;
				case Direction.South: return position + Vector2Int.down;
				case Direction.East: return position + Vector2Int.right;
				case Direction.West: return position + Vector2Int.left;
			}
			return position;
		}
	}
}
