/*
 * Front end for game stats: Initialize loads every StatData asset and chooses the Steam handler
 * when Steam is initialized, otherwise one that stores nothing. All reads and writes go through
 * that handler, so Initialize must run first.
 */
namespace Landetor
{
	using System.Collections.Generic;
	using UnityEngine;

	public class StatsManager : MonoBehaviour
	{
        public List<StatData> Stats { get; private set; } = new List<StatData>();

		private bool mInitialized;
		private IStatsHandler mHandler;

		public void Initialize()
		{
			StatData[] stats = Resources.LoadAll<StatData>("Data/StatData");
			Stats.AddRange(stats);

			if (SteamManager.Initialized)
			{
				mHandler = new SteamStatsHandler();
			}
			else
			{
				mHandler = new NullStatsHandler();
			}
		}

		public void Process()
		{
            // mInitialized flips once, the first time the handler reports ready.
            if (mHandler.IsReady && mInitialized == false)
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

		public bool GetStatValue(string key, out int value)
		{
			if(mHandler.GetValue(key, out value))
			{
				return true;
			}
			return false;
		}

		public bool GetStatValue(string key, out float value)
		{
			if(mHandler.GetValue(key, out value))
			{
				return true;
			}
			return false;
		}

		public bool SetStatValue(string key, int value)
		{
			return mHandler.SetValue(key, value);
		}

		public bool SetStatValue(string key, float value)
		{
			return mHandler.SetValue(key, value);
		}

		/// <summary>
		/// Read then write, failing if either step fails; for example a stored 4 with amount 1
		/// writes 5.
		/// </summary>
		public bool IncrementStatValue(string key, int amount)
		{
			int curValue;
			if(GetStatValue(key, out curValue))
			{
				if (SetStatValue(key, curValue + amount))
				{
					return true;
				}
			}
			return false;
		}
	}
}
