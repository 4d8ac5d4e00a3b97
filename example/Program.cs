using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Landetor.Example
{
	/// <summary>
	/// The start: lays out what the Startup scene holds, then runs frames until told to quit.
	/// A line "quit" on standard input, or its end, quits the application, so Game.Shutdown runs.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Host.DataPath = Environment.GetEnvironmentVariable("LANDETOR_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "data");

			Startup.Build();

			bool quit = false;
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
				{
				}
				quit = true;
			});
			reader.IsBackground = true;
			reader.Start();

			while (!Host.HasQuit)
			{
				if (quit)
				{
					Application.Quit();
				}
				Host.Frame();
				Thread.Sleep(16);
			}
			// The process ends here, as the engine's does, with any threads the game started.
			Environment.Exit(0);
			return 0;
		}
	}
}
