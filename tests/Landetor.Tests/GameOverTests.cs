/*
 * Checks flows that span several systems after a boot. A lost story run goes from the freeze and
 * stats popup to a restart in the starting zone. A decorator tracks its entity, hides with it and
 * is destroyed with it. A minimap builds one cell per room and centres on the room moved to. Rooms
 * and zones are built with the Scenes helpers, and RunUntil waits, with a frame limit, for states
 * that take many frames to reach.
 */
using System.Linq;
using Landetor.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Landetor.Tests
{
	public class GameOverTests
	{
		[Fact]
		public void ALossDropsTheRelicsShowsTheStatsAndItsConfirmRestartsInTheStartingZone()
		{
			Game game = Scenes.Boot();
			// Game data 0 is loaded and Story mode set before the avatars spawn and the state
			// becomes Playing.
			GameData.Instance.Load(0);
			game.Mode = Game.GameMode.Story;
			game.Simulation.SpawnAvatars();
			TestGame.Frames(1);
			game.State = Game.GameState.Playing;
			// Makes LobbyRoom loadable; the restart is expected to land in it.
			Scenes.Room("LobbyRoom");
			// The avatar holds an unlocked relic, which the loss drops beside it.
			ItemData relic = Resources.Load<ItemData>("Data/Items/Relics/PilfersGift");
			GameData.Instance.Unlock(relic);
			Entity avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			game.BehaviorTreeRunner.Run(relic.PickedUpBehavior, avatar, avatar);
			Entity dropped = null;
			// Keeps the last entity spawned from here on; the checks expect it to be the dropped
			// relic, with the fixed guid entity-dropped-relic.
			game.Simulation.RegisterEvent(SimulationEvent.EventType.EntitySpawned, e => dropped = ((SimulationEvent.EntitySpawned)e).Target);

			// The loss pauses the simulation, sets the HUD animator's out flag and turns on the
			// grayscale camera at once; the stats popup may take up to 120 frames.
			game.GameOver(false);
			Assert.True(game.Simulation.IsPaused);
			Assert.True(game.Hud.GetComponent<Animator>().GetBool("out"));
			Assert.True(game.Simulation.CameraController.CameraGrayscale.enabled);
			StatsPopup stats = null;
			TestGame.RunUntil(() => (stats = Object.FindObjectOfType<StatsPopup>()) != null, 120);
			Assert.Equal("entity-dropped-relic", dropped.Guid);
			Assert.Same(relic, dropped.GetExtension<ItemExt>().Data);
			GameObject content = stats.transform.Find("Scroll/Content").gameObject;
			Assert.False(content.activeSelf);

			// The first confirm reveals the run's lists, the second confirms.
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			Assert.True(content.activeSelf);
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			// After the second confirm, the popup's hint is the confirm hint.
			Assert.Equal(Popup.ConfirmHint, stats.Hint);

			// Allows up to 600 frames for the reload into the starting zone, with a current room
			// and an unpaused simulation; then the room must be LobbyRoom and the grayscale off
			// again.
			TestGame.RunUntil(() => game.Simulation.Zone.Data == game.StartingZone && game.Simulation.Zone.CurrentRoom != null && !game.Simulation.IsPaused, 600);
			Assert.Equal("LobbyRoom", game.Simulation.Zone.CurrentRoom.name);
			Assert.False(game.Simulation.CameraController.CameraGrayscale.enabled);
		}

		[Fact]
		public void ADecoratorFollowsItsEntityHidesWhileItIsOffAndGoesWithIt()
		{
			Game game = Scenes.Boot();
			// The decorator sits on an inactive holder, so the Bar template itself never runs.
			GameObject holder = new GameObject("Bar Prefab");
			holder.SetActive(false);
			Decorator bar = Startup.Add<Decorator>(holder, "Bar");
			// An offset of (0, 2, 0) on an entity spawned at (3, 0, 1) gives the expected position
			// (3, 2, 1).
			Startup.Set(bar, "m_offset", new Vector3(0, 2, 0));
			Entity prefab = Prefabs.Entity("Decorated", AllianceManager.Team.Team2, typeof(DecoratorExt));
			Startup.Set(prefab.GetComponent<DecoratorExt>(), "m_decoratorPrefab", bar);

			Entity entity = game.Simulation.SpawnEntity(prefab, new Vector3(3, 0, 1), Quaternion.identity);
			TestGame.Frames(1);
			// Single fails if the manager holds anything but exactly one decorator, counting
			// inactive ones as well.
			Decorator decorator = game.DecoratorManager.GetComponentsInChildren<Decorator>(true).Single();
			Assert.Equal(new Vector3(3, 2, 1), decorator.transform.position);

			// Turning the entity off hides its decorator after a frame.
			entity.gameObject.SetActive(false);
			TestGame.Frames(1);
			Assert.False(decorator.gameObject.activeSelf);

			// The entity is turned back on before it is destroyed. Two frames later the decorator
			// object is gone, which Unity's overloaded == reports as equal to null.
			entity.gameObject.SetActive(true);
			game.Simulation.DestroyEntity(entity);
			TestGame.Frames(2);
			Assert.True(decorator == null);
		}

		[Fact]
		public void TheMiniMapHasACellForEachRoomAndCentresOnTheRoomMovedTo()
		{
			Game game = Scenes.Boot();
			Scenes.Room("MapStart");
			Scenes.Room("MapHall");
			Scenes.Room("MapEnd");
			// A zone with a random layout over three rooms, with the minimap HUD flag set.
			ZoneData data = Scenes.Zone("Mapped", ZoneData.ZoneLayoutType.Random, new[] { "MapStart", "MapHall", "MapEnd" });
			Startup.Set(data, "m_hudFlags", ZoneData.HUDFlags.MiniMap);
			Zone zone = Scenes.Load(game, data);

			MiniMap miniMap = game.Hud.MiniMap;
			Assert.True(miniMap.gameObject.activeSelf);
			MiniMapCell[] cells = miniMap.GetComponentsInChildren<MiniMapCell>(true);
			// One cell per room, in room order, each placed at its room position times CellSize,
			// with z set to 0.
			Assert.Equal(zone.Rooms.Select(room => room.Position), cells.Select(cell => cell.Position));
			Assert.All(cells, cell => Assert.Equal(new Vector3(cell.Position.x, cell.Position.y, 0) * miniMap.CellSize, cell.transform.localPosition));
			MiniMapCell start = cells[0];
			// The current room's cell is filled white.
			Assert.Equal(Color.white, Fill(start).color);

			// The first neighbour of the current room is taken as the exit, so the zone needs at
			// least one connection.
			Direction exit = zone.CurrentRoom.Neighbors.Keys.First();
			Room next = zone.CurrentRoom.Neighbors[exit];
			zone.Move(exit, Zone.RoomMoveType.Pan);
			// Waits until the pan has finished, then 70 more frames for the map to settle.
			TestGame.RunUntil(() => !zone.MovingRooms, 120);
			TestGame.Frames(70);
			MiniMapCell current = cells.Single(cell => cell.Position == next.Position);
			Assert.Equal(Color.white, Fill(current).color);
			Assert.NotEqual(Color.white, Fill(start).color);
			Transform container = miniMap.transform.Find("Container");
			// The container moves by the negative room position so that the current cell sits at
			// the centre. For example, a room at (1, 0) with CellSize 10 puts the container at
			// (-10, 0, 0).
			Assert.Equal(new Vector3(-next.Position.x, -next.Position.y, 0) * miniMap.CellSize, container.localPosition);
		}

		static Image Fill(MiniMapCell cell)
		{
			return cell.transform.Find("Content/Fill").GetComponent<Image>();
		}
	}
}
