// Stand-in for FMOD.Studio's System handle: there are no banks; every "bus:/..." path names a bus, and the same path always gives the same bus state.
using System.Collections.Generic;

namespace FMOD.Studio
{
	public struct System
	{
		internal sealed class State
		{
			public readonly Dictionary<string, Bus.State> buses = new Dictionary<string, Bus.State>();
		}

		private readonly State mState;

		internal System(State state)
		{
			mState = state;
		}

		public bool isValid()
		{
			return mState != null;
		}

		/// <summary>
		/// ERR_EVENT_NOTFOUND (and an invalid bus) for a path that does not start with "bus:/".
		/// </summary>
		public RESULT getBus(string path, out Bus bus)
		{
			bus = default(Bus);
			if (mState == null)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			if (path == null || !path.StartsWith("bus:/", global::System.StringComparison.Ordinal))
			{
				return RESULT.ERR_EVENT_NOTFOUND;
			}

			Bus.State state;
			if (!mState.buses.TryGetValue(path, out state))
			{
				state = new Bus.State();
				state.path = path;
				mState.buses.Add(path, state);
			}
			bus = new Bus(state);
			return RESULT.OK;
		}
	}
}
