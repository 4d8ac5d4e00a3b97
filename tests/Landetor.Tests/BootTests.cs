/*
 * Boots into a fresh data folder, waits for the Title zone, changes the music volume and quits,
 * then boots again from that folder to check that GameData and the AudioManager both read the
 * value back.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	public class BootTests
	{
		[Fact]
		public void BootCompletesAndTheNextRunReadsBackTheConfigItsShutdownWrote()
		{
			string data = TestGame.NewDataPath();
			Game game = TestGame.Boot(data);
			Assert.Equal(Game.LoadStatusType.Complete, game.LoadStatus);
			TestGame.RunUntil(() => game.Simulation.Zone.Data != null && game.Simulation.Zone.Data.name == "Title");

			game.AudioManager.MusicVolume = 0.25f;
			TestGame.Quit();
			Assert.True(File.Exists(Path.Combine(data, "Config.json")));

			TestGame.Boot(data);
			Assert.Equal(0.25f, GameData.Instance.MusicVolume);
			Assert.Equal(0.25f, Game.Instance.AudioManager.MusicVolume);
		}
	}
}
