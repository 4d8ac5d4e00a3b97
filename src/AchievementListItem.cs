/*
 * List row that, in play mode, swaps its icon each frame to the completed or locked sprite of the
 * bound achievement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class AchievementListItem : UIListItem
    {
        [SerializeField]
        private Image m_icon;

        protected override void Update()
        {
            base.Update();
            // In the editor, only the base behavior runs.
            if (Application.isPlaying)
            {
                AchievementData achievement = Data as AchievementData;
                m_icon.sprite = achievement.Completed ? achievement.UnlockedIcon : achievement.LockedIcon;
            }
        }
    }
}
