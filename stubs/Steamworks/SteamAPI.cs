// Stand-in for Steamworks.NET's SteamAPI: Steam is not running here, so Init fails and nothing else happens.
namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>
		/// Always false: no Steam client runs here.
		/// </summary>
		public static bool Init()
		{
			return false;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}
}
