// Stand-in for FMOD.Studio's STOP_MODE, PLAYBACK_STATE and EVENT_CALLBACK_TYPE.
using System;

namespace FMOD.Studio
{
	public enum STOP_MODE
	{
		ALLOWFADEOUT = 0,
		IMMEDIATE = 1
	}

	public enum PLAYBACK_STATE
	{
		PLAYING = 0,
		STOPPED = 2,
		STOPPING = 4
	}

	[Flags]
	public enum EVENT_CALLBACK_TYPE : uint
	{
		TIMELINE_MARKER = 0x00000800
	}
}
