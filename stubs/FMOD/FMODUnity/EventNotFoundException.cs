// Stand-in for FMODUnity's EventNotFoundException, thrown when a path names no event.
using System;

namespace FMODUnity
{
	public class EventNotFoundException : Exception
	{
		public EventNotFoundException(string path)
			: base("[FMOD] Event not found '" + path + "'")
		{
			this.path = path;
		}

		public string path { get; }
	}
}
