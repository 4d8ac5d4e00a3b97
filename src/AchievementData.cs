/*
 * Read-only data asset for one achievement: it serializes the locked and unlocked icons and uses
 * the asset's own name as its key, while display name, description and completion state are looked
 * up from the game's AchievementManager by passing the asset itself on every read.
 */
using UnityEngine;

namespace Landetor
{
    public class AchievementData : DataObject
    {
        #region Data

        [SerializeField]
        private Sprite m_lockedIcon = null;

        [SerializeField]
        private Sprite m_unlockedIcon = null;

        #endregion

        #region Properties

        public string Key
        {
            get { return name; }
        }

        public Sprite LockedIcon
        {
            get { return m_lockedIcon; }
        }

        public Sprite UnlockedIcon
        {
            get { return m_unlockedIcon; }
        }

        public string DisplayName
        {
            get { return Game.Instance.AchievementManager.GetDisplayName(this); }
        }

        public string Description
        {
            get { return Game.Instance.AchievementManager.GetDescription(this); }
        }

        public bool Completed
        {
            get { return Game.Instance.AchievementManager.IsCompleted(this); }
        }

        #endregion

        #region Operators

        /// <summary>
        /// Lets the asset be passed wherever a key string is expected; the string produced is the
        /// asset name.
        /// </summary>
        public static implicit operator string(AchievementData data)
        {
            return data.Key;
        }

        #endregion
    }
}
