// Stand-in for FMOD.Studio's EventInstance handle: plays no sound, but keeps what it is told (playing or stopped, paused, volume, parameters) and answers with it.
using System.Collections.Generic;

namespace FMOD.Studio
{
	public struct EventInstance
	{
		/// <summary>
		/// The instance's state, shared by every copy of the handle.
		/// </summary>
		internal sealed class State
		{
			public string path;
			public PLAYBACK_STATE playbackState = PLAYBACK_STATE.STOPPED;
			public bool paused;
			public float volume = 1f;
			public bool released;
			public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		}

		private readonly State mState;

		internal EventInstance(string path)
		{
			mState = new State();
			mState.path = path;
		}

		/// <summary>
		/// False for a default handle, and for a released instance once it has stopped.
		/// </summary>
		public bool isValid()
		{
			return mState != null && !(mState.released && mState.playbackState == PLAYBACK_STATE.STOPPED);
		}

		public RESULT start()
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			mState.playbackState = PLAYBACK_STATE.PLAYING;
			return RESULT.OK;
		}

		/// <summary>
		/// Both modes stop at once: nothing is playing that could fade.
		/// </summary>
		public RESULT stop(STOP_MODE mode)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			mState.playbackState = PLAYBACK_STATE.STOPPED;
			return RESULT.OK;
		}

		/// <summary>
		/// The handle stays usable until the instance stops.
		/// </summary>
		public RESULT release()
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			mState.released = true;
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			if (!isValid())
			{
				state = PLAYBACK_STATE.STOPPED;
				return RESULT.ERR_INVALID_HANDLE;
			}
			state = mState.playbackState;
			return RESULT.OK;
		}

		public RESULT setPaused(bool paused)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			mState.paused = paused;
			return RESULT.OK;
		}

		public RESULT getPaused(out bool paused)
		{
			paused = isValid() && mState.paused;
			return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		public RESULT setVolume(float volume)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			if (volume < 0f || float.IsNaN(volume))
			{
				return RESULT.ERR_INVALID_PARAM;
			}
			mState.volume = volume;
			return RESULT.OK;
		}

		/// <summary>
		/// The final volume is the set volume: the instance is routed through no bus here.
		/// </summary>
		public RESULT getVolume(out float volume, out float finalvolume)
		{
			if (!isValid())
			{
				volume = finalvolume = 0f;
				return RESULT.ERR_INVALID_HANDLE;
			}
			volume = finalvolume = mState.volume;
			return RESULT.OK;
		}

		public RESULT setParameterValue(string name, float value)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			if (string.IsNullOrEmpty(name))
			{
				return RESULT.ERR_INVALID_PARAM;
			}
			mState.parameters[name] = value;
			return RESULT.OK;
		}

		/// <summary>
		/// The event path the instance was created from (stand-in helper for tests).
		/// </summary>
		public string path { get { return mState != null ? mState.path : null; } }
	}
}
