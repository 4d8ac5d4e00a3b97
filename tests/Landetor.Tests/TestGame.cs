using System;
using System.IO;
using Landetor.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Landetor.Tests
{
	/// <summary>
	/// Boots the game the way the example does, in a data folder of the test's own.
	/// </summary>
	public static class TestGame
	{
		public static string NewDataPath()
		{
			string path = Path.Combine(Path.GetTempPath(), "landetor-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// A new data folder holding one save file, as an earlier run leaves it.
		/// </summary>
		public static string NewDataPath(string saveFile, string saveJson)
		{
			string path = NewDataPath();
			Directory.CreateDirectory(Path.Combine(path, "Saves"));
			File.WriteAllText(Path.Combine(path, "Saves", saveFile), saveJson);
			return path;
		}

		public static Game Boot(string dataPath = null)
		{
			Host.Reset();
			Host.DataPath = dataPath ?? NewDataPath();
			Game game = Startup.Build();
			RunUntil(() => game.LoadStatus == Game.LoadStatusType.Complete);
			return game;
		}

		public static void RunUntil(Func<bool> condition, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return;
				}
				Host.Frame();
			}
			Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Host.Frame();
			}
		}

		/// <summary>
		/// A press and a release of a Rewired action on player 0, a frame each, as the input contexts read it.
		/// </summary>
		public static void Press(int action)
		{
			Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
			player.SetButton(action, true);
			Frames(1);
			player.SetButton(action, false);
			Frames(1);
		}

		public static void Quit()
		{
			Application.Quit();
			RunUntil(() => Host.HasQuit, 5);
		}
	}
}
