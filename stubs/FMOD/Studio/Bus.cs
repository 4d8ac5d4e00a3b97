// Stand-in for FMOD.Studio's Bus handle: mixes nothing, but keeps its volume and mute per bus path.
namespace FMOD.Studio
{
	public struct Bus
	{
		internal sealed class State
		{
			public string path;
			public float volume = 1f;
			public bool mute;
		}

		private readonly State mState;

		internal Bus(State state)
		{
			mState = state;
		}

		public bool isValid()
		{
			return mState != null;
		}

		public RESULT setVolume(float volume)
		{
			if (mState == null)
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
		/// The final volume is 0 while muted.
		/// </summary>
		public RESULT getVolume(out float volume, out float finalvolume)
		{
			if (mState == null)
			{
				volume = finalvolume = 0f;
				return RESULT.ERR_INVALID_HANDLE;
			}
			volume = mState.volume;
			finalvolume = mState.mute ? 0f : mState.volume;
			return RESULT.OK;
		}

		public RESULT setMute(bool mute)
		{
			if (mState == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			mState.mute = mute;
			return RESULT.OK;
		}

	}
}
