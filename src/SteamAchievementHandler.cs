/*
 * An achievement handler backed by Steamworks user stats. The constructor registers a callback and
 * requests the current stats, and the callback sets IsReady only when Steam reports success. Reads
 * and writes depend on those stats having arrived, so callers should check IsReady first. Setting
 * or clearing an achievement also stores the stats right away.
 */
using Steamworks;

namespace Landetor
{
    public class SteamAchievementHandler : IAchievementHandler
    {
        private CGameID mGameID;
        
        public bool IsReady { get; private set;  }

        public SteamAchievementHandler()
        {
            mGameID = new CGameID(SteamUtils.GetAppID());
            Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            SteamUserStats.RequestCurrentStats();
        }

        public bool Clear()
        {
            // Passing true resets achievements as well as stats.
            return SteamUserStats.ResetAllStats(true);
        }

        public bool GetAchievementComplete(string key, out bool complete)
        {
            return SteamUserStats.GetAchievement(key, out complete);
        }

        public bool SetAchievementComplete(string key, bool complete)
        {
            bool result = complete ? SteamUserStats.SetAchievement(key) : SteamUserStats.ClearAchievement(key);
            // StoreStats runs only when the set or clear succeeded, because && short-circuits; the
            // method returns true only if both succeed.
            return result && SteamUserStats.StoreStats();
        }
        
        public string GetAchievementDisplayName(string key)
        {
            return SteamUserStats.GetAchievementDisplayAttribute(key, "name");
        }

        public string GetAchievementDescription(string key)
        {
            return SteamUserStats.GetAchievementDisplayAttribute(key, "desc");
        }

        private void OnUserStatsReceived(UserStatsReceived_t param)
        {
            IsReady = param.m_eResult == EResult.k_EResultOK;
        }
    }
}
