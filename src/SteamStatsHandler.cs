/*
 * Reads and writes game stats through the Steamworks user stats API. The constructor registers for
 * the stats-received callback and requests the current stats; IsReady becomes true only when that
 * callback reports success.
 */
namespace Landetor
{
    using UnityEngine;

    public class SteamStatsHandler : IStatsHandler
    {
        public bool IsReady { get; private set; }

        private Steamworks.CGameID mGameID;

        public SteamStatsHandler()
        {
            mGameID = new Steamworks.CGameID(Steamworks.SteamUtils.GetAppID());

            Steamworks.Callback<Steamworks.UserStatsReceived_t>.Create(OnUserStatsReceived);

            Steamworks.SteamUserStats.RequestCurrentStats();
        }

        public bool Clear()
        {
            // Passing false resets stats but keeps achievements.
            return Steamworks.SteamUserStats.ResetAllStats(false);
        }

        public bool GetValue(string key, out int value)
        {
            return Steamworks.SteamUserStats.GetStat(key, out value);
        }

        public bool GetValue(string key, out float value)
        {
            return Steamworks.SteamUserStats.GetStat(key, out value);
        }

        public bool SetValue(string key, int value)
        {
            // Each successful set is followed by StoreStats, so every write is stored at once and
            // the store's result is returned.
            if(Steamworks.SteamUserStats.SetStat(key, value))
            {
                return Steamworks.SteamUserStats.StoreStats();
            }
            return false;
        }

        public bool SetValue(string key, float value)
        {
            if (Steamworks.SteamUserStats.SetStat(key, value))
            {
                return Steamworks.SteamUserStats.StoreStats();
            }
            return false;
        }

        private void OnUserStatsReceived(Steamworks.UserStatsReceived_t param)
        {
            // A later callback reporting failure sets it back to false.
            IsReady = (param.m_eResult == Steamworks.EResult.k_EResultOK);
        }
    }
}
