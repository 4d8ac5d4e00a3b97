using System;
using System.Collections.Generic;
using System.Linq;
using Landetor.Example;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	/// <summary>
	/// Lays out room scenes in code the way the room scenes hold them, and loads zones of them.
	/// </summary>
	internal static class Scenes
	{
		/// <summary>
		/// Boots the game and waits for the title zone; its room is laid out as a plain room when
		/// nothing else lays it out.
		/// </summary>
		public static Game Boot()
		{
			if (!Application.CanStreamedLevelBeLoaded("TitleRoom"))
			{
				Room("TitleRoom");
			}
			Game game = TestGame.Boot();
			TestGame.RunUntil(() => game.Simulation.Zone.Data != null && game.Simulation.Zone.CurrentRoom != null && !game.Simulation.IsPaused);
			return game;
		}

		/// <summary>
		/// A room scene: its root holds the Room (with its Grid and Spawner) at a grid position, a start
		/// position, a door loader on each side and, unless the EncounterManager is to supply one, an
		/// encounter group with one encounter; build adds the rest.
		/// </summary>
		public static void Room(string name, Vector2Int position = default, string stage = null, bool ownEncounter = true, Action<GameObject> build = null)
		{
			Host.RegisterScene(name, scene =>
			{
				GameObject root = new GameObject(name);
				Room room = root.AddComponent<Room>();
				Startup.Set(room.Grid, "m_master", true);
				Startup.Set(room.Grid, "m_source", new Grid.GridMap { size = new Vector2Int(20, 11) });
				Startup.Set(room, "m_playableBounds", new Bounds(Vector3.zero, new Vector3(30, 10, 16)));
				Startup.Set(room, "m_position", position);
				if (stage != null)
				{
					Startup.Set(room, "m_stage", stage);
				}

				Startup.Set(Startup.Add<StartPosition>(root, "Start"), "m_direction", Direction.Up);
				foreach (Direction direction in DirectionExtensions.kCardinalDirections)
				{
					DoorLoader loader = Startup.Add<DoorLoader>(root, "Door " + direction);
					loader.transform.localPosition = Offset(direction);
					Startup.Set(loader, "m_direction", direction);
					Startup.Set(loader, "m_wall", Startup.Add<Transform>(loader.gameObject, "Wall").gameObject);
					Startup.Set(loader, "m_door", Startup.Add<Transform>(loader.gameObject, "Doorway").gameObject);
				}

				if (ownEncounter)
				{
					EncounterGroup group = Startup.Add<EncounterGroup>(root, "Encounters");
					Encounter(group, name + " Encounter", stage);
				}
				build?.Invoke(root);
			});
		}

		/// <summary>
		/// A room at the origin with its own encounter, which build may replace.
		/// </summary>
		public static void Room(string name, Action<GameObject, Encounter> build)
		{
			Room(name, build: root => build(root, root.GetComponentInChildren<EncounterGroup>().Encounters[0].encounter));
		}

		/// <summary>
		/// An encounter of a group as room and encounter scenes hold it: weight 1, no auto spawns, on
		/// the given stage.
		/// </summary>
		public static Encounter Encounter(EncounterGroup group, string name, string stage = null)
		{
			Encounter encounter = Startup.Add<Encounter>(group.gameObject, name);
			group.Encounters.Add(new EncounterData { weight = 1, encounter = encounter });
			encounter.EncounterGroup = group;
			Startup.Set(encounter, "m_guid", name);
			Startup.Set(encounter, "m_stage", stage ?? "");
			Startup.Set(encounter, "m_autoSpawn", (Encounter.AutoSpawnType)0);
			return encounter;
		}

		static Vector3 Offset(Direction direction)
		{
			switch (direction)
			{
				case Direction.North: return new Vector3(0, 0, 8);
				case Direction.South: return new Vector3(0, 0, -8);
				case Direction.East: return new Vector3(15, 0, 0);
				default: return new Vector3(-15, 0, 0);
			}
		}

		/// <summary>
		/// A zone asset: one room group listing the rooms in order, each picked by name, so each room
		/// after the first has the one before as its previous room; unchained, a group for each room.
		/// </summary>
		public static ZoneData Zone(string name, ZoneData.ZoneLayoutType layout, string[] rooms, Action<Room.RoomName, int> each = null, bool chained = true)
		{
			ZoneData data = ScriptableObject.CreateInstance<ZoneData>();
			data.name = name;
			Startup.Set(data, "m_layoutType", layout);
			Startup.Set(data, "m_loadBehavior", ZoneData.LoadBehaviorType.None);
			Startup.Set(data, "m_connectivity", 0f);
			for (int i = 0; i < rooms.Length; i++)
			{
				if (i == 0 || !chained)
				{
					ZoneData.RoomGroup group = new ZoneData.RoomGroup();
					Startup.Set(group, "m_roomNames", new List<Room.RoomName>());
					data.RoomGroups.Add(group);
				}
				Room.RoomName roomName = JsonUtility.FromJson<Room.RoomName>("{}");
				Startup.Set(roomName, "m_names", new List<string> { rooms[i] });
				Startup.Set(roomName, "m_weight", 1);
				Startup.Set(roomName, "m_tags", "");
				each?.Invoke(roomName, i);
				data.RoomGroups[data.RoomGroups.Count - 1].RoomNames.Add(roomName);
			}
			return data;
		}

		/// <summary>
		/// Loads the zone through the simulation and runs frames until its load completes.
		/// </summary>
		public static Zone Load(Game game, ZoneData data, string hint = "")
		{
			bool complete = false;
			Simulation.EventHandler handler = simEvent => complete = true;
			game.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadComplete, handler);
			game.Simulation.LoadZone(data, Direction.Up, hint);
			TestGame.RunUntil(() => complete, 600);
			game.Simulation.UnregisterEvent(SimulationEvent.EventType.ZoneLoadComplete, handler);
			return game.Simulation.Zone;
		}

		public static List<SimulationEvent.EventType> Record(Game game, params SimulationEvent.EventType[] types)
		{
			List<SimulationEvent.EventType> fired = new List<SimulationEvent.EventType>();
			foreach (SimulationEvent.EventType type in types)
			{
				game.Simulation.RegisterEvent(type, simEvent => fired.Add(simEvent.Type));
			}
			return fired;
		}
	}
}
