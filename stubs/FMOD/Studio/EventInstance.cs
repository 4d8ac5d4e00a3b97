// Stand-in for FMOD.Studio's EventInstance handle: plays no sound, but keeps what it is told (playing or stopped, paused, volume, parameters, callback) and answers with it; the timeline markers its caller fires go to the callback.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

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
			public EVENT_CALLBACK callback;
			public EVENT_CALLBACK_TYPE callbackMask;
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
		/// The callback is called for the types in the mask; a null callback removes it.
		/// </summary>
		public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			mState.callback = callback;
			mState.callbackMask = callbackmask;
			return RESULT.OK;
		}

		/// <summary>
		/// The timeline reaches the named marker, as the audio engine would play it: the callback
		/// set for TIMELINE_MARKER gets the marker's properties (at position 0) and its result is
		/// returned. Nothing is called while the instance is stopped or paused (stand-in helper for
		/// tests).
		/// </summary>
		public RESULT fireTimelineMarker(string name)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			if (mState.callback == null || (mState.callbackMask & EVENT_CALLBACK_TYPE.TIMELINE_MARKER) == 0 || mState.playbackState != PLAYBACK_STATE.PLAYING || mState.paused)
			{
				return RESULT.OK;
			}

			IntPtr namePtr = Marshal.StringToCoTaskMemUTF8(name);
			IntPtr parameters = Marshal.AllocHGlobal(Marshal.SizeOf<TIMELINE_MARKER_PROPERTIES>());
			try
			{
				Marshal.StructureToPtr(new TIMELINE_MARKER_PROPERTIES { name = new StringWrapper(namePtr) }, parameters, false);
				return mState.callback(EVENT_CALLBACK_TYPE.TIMELINE_MARKER, IntPtr.Zero, parameters);
			}
			finally
			{
				Marshal.FreeHGlobal(parameters);
				Marshal.FreeCoTaskMem(namePtr);
			}
		}

		/// <summary>
		/// The event path the instance was created from (stand-in helper for tests).
		/// </summary>
		public string path { get { return mState != null ? mState.path : null; } }
	}
}
