// Stand-in for the Discord GameSDK's Discord core: no Discord client runs here, so the constructor throws ResultException(NotRunning) as the SDK does; nothing is sent.
using System;

namespace Discord
{
	public enum CreateFlags : ulong
	{
		NoRequireDiscord = 1
	}

	public enum Result
	{
		Ok = 0,
		NotRunning = 1
	}

	public class ResultException : Exception
	{
		public readonly Result Result;

		public ResultException(Result result)
			: base(result.ToString())
		{
			Result = result;
		}
	}

	public class Discord : IDisposable
	{
		private ActivityManager mActivityManager;

		/// <summary>
		/// Always throws ResultException(Result.NotRunning): there is no Discord client to connect to.
		/// </summary>
		public Discord(long clientId, ulong flags)
		{
			throw new ResultException(Result.NotRunning);
		}

		public ActivityManager GetActivityManager()
		{
			return mActivityManager;
		}

		public void RunCallbacks()
		{
		}

		public void Dispose()
		{
		}
	}
}
