// Stand-in for FMOD.Studio's EVENT_CALLBACK delegate and TIMELINE_MARKER_PROPERTIES; the stand-in plays no timeline, so a callback is made only for a marker its caller fires (EventInstance.fireTimelineMarker).
using System;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
	public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr eventInstance, IntPtr parameters);

	[StructLayout(LayoutKind.Sequential)]
	public struct TIMELINE_MARKER_PROPERTIES
	{
		public StringWrapper name;
		public int position;
	}
}
