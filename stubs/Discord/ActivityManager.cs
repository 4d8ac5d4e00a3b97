// Stand-in for the Discord GameSDK's ActivityManager and Activity: nothing reaches Discord; callbacks answer NotRunning.
namespace Discord
{
	public struct ActivityAssets
	{
		public string LargeImage;
		public string LargeText;
		public string SmallImage;
		public string SmallText;
	}

	public struct Activity
	{
		public string State;
		public string Details;
		public ActivityAssets Assets;
	}

	public class ActivityManager
	{
		public delegate void UpdateActivityHandler(Result result);

		public delegate void ClearActivityHandler(Result result);

		internal ActivityManager()
		{
		}

		/// <summary>
		/// The callback runs at once, inside this call, unlike the SDK, which answers later from
		/// RunCallbacks.
		/// </summary>
		public void UpdateActivity(Activity activity, UpdateActivityHandler callback)
		{
			if (callback != null)
			{
				callback(Result.NotRunning);
			}
		}

		public void ClearActivity(ClearActivityHandler callback)
		{
			if (callback != null)
			{
				callback(Result.NotRunning);
			}
		}
	}
}
