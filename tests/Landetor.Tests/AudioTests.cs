/*
 * Checks the AudioManager through the FMOD event instances that RuntimeManager records. The tests
 * cover music crossfades and which tracks end up playing, paused or stopped, the pause and
 * game-over snapshots, option volumes saved to Config.json and applied again at the next boot, and
 * a timeline marker reaching a listening entity. The helpers at the end find the newest instance
 * for a path and read its set volume or playback state, or the set volume of a bus.
 */
using System.Collections.Generic;
using System.IO;
using FMOD.Studio;
using FMODUnity;
using Landetor.Example;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	public class AudioTests
	{
		[Fact]
		public void MusicCrossfadesToThePlayedTrackAndSnapshotsStartAndStop()
		{
			// Starts from an empty RuntimeManager, so every instance that Instance finds below
			// comes from this boot.
			RuntimeManager.ClearState();
			Game game = Scenes.Boot();
			AudioManager audio = game.AudioManager;
			// Both music instances must already exist right after boot, before any PlayMusic call;
			// Instance fails the test if a path has none.
			EventInstance title = Instance("event:/Music/Title");
			EventInstance mine = Instance("event:/Music/Mine");

			// Playing Mine fades it in: the range puts it near half volume after 30 frames, it is
			// at full volume after 70, and it is then playing.
			audio.PlayMusic("event:/Music/Mine");
			TestGame.Frames(30);
			Assert.InRange(Volume(mine), 0.4f, 0.6f);
			TestGame.Frames(40);
			Assert.Equal(1f, Volume(mine));
			Assert.Equal(PLAYBACK_STATE.PLAYING, State(mine));

			// Switching to Title fades Title in and Mine out over the same 70 frames. The
			// faded-out track is stopped and the new one unpaused, while Lobby, which was never
			// asked for, stays paused.
			audio.PlayMusic("event:/Music/Title");
			TestGame.Frames(70);
			Assert.Equal(1f, Volume(title));
			Assert.Equal(0f, Volume(mine));
			Assert.Equal(PLAYBACK_STATE.STOPPED, State(mine));
			title.getPaused(out bool titlePaused);
			Assert.False(titlePaused);
			Instance("event:/Music/Lobby").getPaused(out bool lobbyPaused);
			Assert.True(lobbyPaused);

			// Each snapshot plays only while its state holds: Unpause stops Press_Pause and Reset
			// stops Game_Over.
			audio.Pause();
			Assert.Equal(PLAYBACK_STATE.PLAYING, State(Instance("snapshot:/Press_Pause")));
			audio.Unpause();
			Assert.Equal(PLAYBACK_STATE.STOPPED, State(Instance("snapshot:/Press_Pause")));
			audio.GameOver();
			Assert.Equal(PLAYBACK_STATE.PLAYING, State(Instance("snapshot:/Game_Over")));
			audio.Reset();
			Assert.Equal(PLAYBACK_STATE.STOPPED, State(Instance("snapshot:/Game_Over")));
		}

		[Fact]
		public void OptionsSavedInTheConfigAreAppliedToTheBusesAndCameraAtStart()
		{
			// A fresh data folder, so the Config.json read after Quit holds only what this run
			// wrote.
			string data = TestGame.NewDataPath();
			Game game = TestGame.Boot(data);
			game.AudioManager.Volume = 0.5f;
			game.AudioManager.SfxVolume = 0.3f;
			game.Simulation.CameraController.Brightness = 0.2f;
			GameData.Instance.ConfineCursor = false;
			// Quit writes the config; checking the raw text pins both the JSON key and the number
			// format of the sfx volume.
			TestGame.Quit();
			Assert.Contains("\"sfxVolume\": 0.3", File.ReadAllText(Path.Combine(data, "Config.json")));

			// The second boot starts from an empty RuntimeManager, so the bus volumes read below
			// must have been set again from the saved config.
			RuntimeManager.ClearState();
			game = TestGame.Boot(data);
			// Volume goes to the master bus bus:/ and SfxVolume to bus:/sfx_bus.
			Assert.Equal(0.5f, BusVolume("bus:/"));
			Assert.Equal(0.3f, BusVolume("bus:/sfx_bus"));
			Assert.Equal(0.2f, game.Simulation.CameraController.Brightness);
			// Graphics quality was never set in the first run, yet it reads as kLowQuality after
			// the reload.
			Assert.Equal(GameData.ConfigData.kLowQuality, GameData.Instance.GraphicsQuality);
			// The cursor lock is only checked a frame after boot; with ConfineCursor saved as
			// false, it ends as None.
			TestGame.Frames(1);
			Assert.Equal(CursorLockMode.None, Cursor.lockState);

			game.AudioManager.MuteAll(true);
			RuntimeManager.StudioSystem.getBus("bus:/", out Bus master);
			// Muting is read from finalVolume, not from the set volume, so the master's saved 0.5
			// does not hide the mute.
			master.getVolume(out float volume, out float finalVolume);
			Assert.Equal(0f, finalVolume);
		}

		[Fact]
		public void AMarkerOnThePlayingMusicReachesAnEntityListeningForMarkers()
		{
			RuntimeManager.ClearState();
			Game game = Scenes.Boot();
			Entity prefab = Prefabs.Entity("Drummer", AllianceManager.Team.Team2, typeof(AudioExt));
			// The listener flag is set on the prefab's AudioExt before spawning, so the spawned
			// drummer is the one listening.
			Startup.Set(prefab.GetComponent<AudioExt>(), "m_markerListener", true);
			Entity drummer = game.Simulation.SpawnEntity(prefab, Vector3.zero, Quaternion.identity);
			List<string> markers = new List<string>();
			drummer.RegisterEvent(EntityEvent.EventType.AudioMarker, (target, entityEvent) => markers.Add(((EntityEvent.AudioMarker)entityEvent).Name));
			game.AudioManager.PlayMusic("event:/Music/Lobby");
			// Gives the Lobby music the same 70 frames that the crossfade test needs to finish
			// fading in before the marker is fired.
			TestGame.Frames(70);

			// Firing beat on the Lobby instance must return OK and reach the drummer as exactly
			// one AudioMarker event carrying that name.
			Assert.Equal(FMOD.RESULT.OK, Instance("event:/Music/Lobby").fireTimelineMarker("beat"));
			Assert.Equal(new[] { "beat" }, markers);
		}

		/// <summary>
		/// Scans from the end, so when an event has been played more than once the newest instance
		/// wins. With no match the test fails, because Assert.Fail throws and the default return
		/// after it is never used.
		/// </summary>
		static EventInstance Instance(string path)
		{
			IList<EventInstance> instances = RuntimeManager.Instances;
			for (int i = instances.Count - 1; i >= 0; i--)
			{
				if (instances[i].path == path)
				{
					return instances[i];
				}
			}
			Assert.Fail("no instance of " + path);
			return default(EventInstance);
		}

		/// <summary>
		/// Returns the volume set on the instance and ignores finalVolume, so bus levels and mutes
		/// do not affect fade checks.
		/// </summary>
		static float Volume(EventInstance instance)
		{
			instance.getVolume(out float volume, out float finalVolume);
			return volume;
		}

		static PLAYBACK_STATE State(EventInstance instance)
		{
			instance.getPlaybackState(out PLAYBACK_STATE state);
			return state;
		}

		/// <summary>
		/// Like Volume, this gives the bus's set volume rather than its final volume.
		/// </summary>
		static float BusVolume(string path)
		{
			RuntimeManager.StudioSystem.getBus(path, out Bus bus);
			bus.getVolume(out float volume, out float finalVolume);
			return volume;
		}
	}
}
