// Stand-in for Steamworks.NET's SteamApps, SteamFriends and SteamUtils: Steam is not running here, so they answer with empty values.
namespace Steamworks
{
	public static class SteamApps
	{
		public static string GetCurrentGameLanguage() { return string.Empty; }
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() { return string.Empty; }
	}

	public static class SteamUtils
	{
		/// <summary>
		/// AppId_t.Invalid: no app is running under Steam.
		/// </summary>
		public static AppId_t GetAppID() { return AppId_t.Invalid; }
	}
}
