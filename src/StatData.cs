/*
 * Handle for one game statistic, keyed by its asset name; IntValue and FloatValue ask the game's
 * StatsManager for the current value on each read.
 */
using UnityEngine;

namespace Landetor
{
    public class StatData : DataObject
    {
        #region Properties

        public string Key
        {
            get { return name; }
        }

        public int IntValue
        {
            get
            {
                int intValue;
                // A failed lookup reads as 0, so a missing stat and a stat at zero look the same
                // here.
                if (Game.Instance.StatsManager.GetStatValue(Key, out intValue))
                {
                    return intValue;
                }
                return 0;
            }
        }

        public float FloatValue
        {
            get
            {
                float floatValue;
                if (Game.Instance.StatsManager.GetStatValue(Key, out floatValue))
                {
                    return floatValue;
                }
                return 0;
            }
        }

        #endregion

        #region Operators

        /// <summary>
        /// Lets the asset stand in for its key string.
        /// </summary>
        public static implicit operator string(StatData data)
        {
            return data.Key;
        }

        #endregion
    }
}
