// Stand-in for Steamworks.NET's SteamUserStats: Steam is not running here, so every call fails and reads give defaults; nothing is sent.
namespace Steamworks
{
	public static class SteamUserStats
	{
		public static bool RequestCurrentStats() { return false; }
		public static bool StoreStats() { return false; }
		public static bool ResetAllStats(bool achievementsToo) { return false; }

		public static bool GetAchievement(string name, out bool achieved)
		{
			achieved = false;
			return false;
		}

		public static bool SetAchievement(string name) { return false; }
		public static bool ClearAchievement(string name) { return false; }

		/// <summary>
		/// Empty, as Steam answers for an unknown achievement.
		/// </summary>
		public static string GetAchievementDisplayAttribute(string name, string key) { return string.Empty; }

		public static bool GetStat(string name, out int data)
		{
			data = 0;
			return false;
		}

		public static bool GetStat(string name, out float data)
		{
			data = 0f;
			return false;
		}

		public static bool SetStat(string name, int data) { return false; }
		public static bool SetStat(string name, float data) { return false; }
	}
}
