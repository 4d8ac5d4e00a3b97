/*
 * Records a player's input during one title-zone visit, saves it as Replay.json, and checks that
 * after the next load of the zone the same input comes back on the same frames. Run logs button
 * and axis changes each frame, so both passes can be compared as lists of strings.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using Actions = RewiredConsts.Action;

namespace Landetor.Tests
{
	public class ReplayTests
	{
		[Fact]
		public void ARecordedReplayPlaysBackTheSameInputAfterTheNextZoneLoad()
		{
			Game game = Scenes.Boot();
			Simulation simulation = game.Simulation;
			SimulationPlayer player = simulation.GetPlayerByIndex(0);
			int loads = 0;
			simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadEnd, simEvent => loads++);
			simulation.LoadZone(game.TitleZone, Direction.Up, "");
			TestGame.RunUntil(() => loads == 1);

			// Three idle frames, two with primary held and the axis at 0.5, then three released.
			// That is 8 frames giving four entries: primary down and move 0.5, then primary up and
			// move 0.
			player.ReplayController.BeginRecording();
			List<string> recorded = new List<string>();
			Run(simulation, player, recorded, 3);
			player.Input.SetButton(Actions.primary, true);
			player.Input.SetAxis(Actions.move_horizontal, 0.5f);
			Run(simulation, player, recorded, 2);
			player.Input.SetButton(Actions.primary, false);
			player.Input.SetAxis(Actions.move_horizontal, 0f);
			Run(simulation, player, recorded, 3);
			player.ReplayController.Save();
			Assert.True(File.Exists(Path.Combine(GameData.Instance.SavePath, "Replay.json")));
			Assert.Equal(4, recorded.Count);

			simulation.LoadZone(game.TitleZone, Direction.Up, "");
			// No input is set for this pass, so every entry must come from playback.
			TestGame.RunUntil(() => loads == 2);
			List<string> played = new List<string>();
			Run(simulation, player, played, 8);
			Assert.Equal(recorded, played);
		}

		/// <summary>
		/// Runs frames, noting the simulation frame of each change of the primary button and the move axis.
		/// </summary>
		static void Run(Simulation simulation, SimulationPlayer player, List<string> log, int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				TestGame.Frames(1);
				// Entries carry FrameCount - 1, so the two logs match only if the frame numbering
				// lines up in both passes.
				int frame = simulation.FrameCount - 1;
				if (player.Input.GetButtonDown(Actions.primary))
				{
					log.Add(frame + " primary down");
				}
				if (player.Input.GetButtonUp(Actions.primary))
				{
					log.Add(frame + " primary up");
				}
				if (player.Input.GetAxisDelta(Actions.move_horizontal) != 0f)
				{
					log.Add(frame + " move " + player.Input.GetAxis(Actions.move_horizontal));
				}
			}
		}
	}
}
