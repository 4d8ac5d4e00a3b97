/*
 * Loads every AchievementData asset under the Data/AchievementData resources folder and forwards
 * achievement lookups and updates to a handler chosen once in Initialize. The handler is
 * Steam-backed when SteamManager reports it is initialized, and a null handler otherwise.
 * Initialize must run before Process, Clear or any lookup, because each of them dereferences the
 * handler it sets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class AchievementManager : MonoBehaviour
    {
        public List<AchievementData> Achievements { get; private set; } = new List<AchievementData>();

        private bool mInitialized = false;

        private IAchievementHandler mHandler;

        public void Initialize()
        {
            var achivements = Resources.LoadAll<AchievementData>("Data/AchievementData");
            Achievements.AddRange(achivements);

            if (SteamManager.Initialized)
            {
                mHandler = new SteamAchievementHandler();
            }
            else
                mHandler = new NullAchievementHandler();
        }

        public void Process()
        {
            if (mHandler.IsReady && !mInitialized)
            {
                mInitialized = true;
            }
        }

        public void Shutdown()
        {
        }

        public bool Clear()
        {
            return mHandler.Clear();
        }

        public string GetDisplayName(AchievementData data)
        {
            return mHandler.GetAchievementDisplayName(data.Key);
        }
        public string GetDescription(AchievementData data)
        {
            return mHandler.GetAchievementDescription(data.Key);
        }
        public bool IsCompleted(AchievementData data)
        {
            // A failed read counts as not completed, whatever the out value holds.
            return mHandler.GetAchievementComplete(data.Key, out bool complete) ? complete : false;
        }
        public bool SetCompleted(AchievementData data, bool complete)
        {
            return mHandler.SetAchievementComplete(data.Key, complete);
        }
    }
}
