/*
 * A list entry bound to StatData. It shows the stat key as its name and, while in play mode,
 * refreshes the integer value each frame. Left click raises the stored value by one and right
 * click lowers it by one, both through the stats manager.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class StatListItem : UIListItem
    {
        [SerializeField]
        private LocalizedText m_nameText;

        [SerializeField]
        private LocalizedText m_valueText;
        
        public override void Initialize(DataObject data)
        {
            base.Initialize(data);

            // The cast gives null for data that is not StatData, and the next line then throws, so
            // this entry must be bound to StatData.
            StatData statData = Data as StatData;

            m_nameText.Text = statData.Key;
            OnClicked.AddListener(OnClick);
            OnRightClicked.AddListener(OnRightClick);
        }

        protected override void Update()
        {
            base.Update();

            if (Application.isPlaying)
            {
                StatData statData = Data as StatData;

                m_valueText.Text = $"{statData.IntValue}";
            }
        }

        private void OnClick(UIButton button)
        {
            StatData statData = Data as StatData;
            // The new value comes from the current IntValue, so a stat at 5 is set to 6.
            Game.Instance.StatsManager.SetStatValue(statData.Key, statData.IntValue + 1); 
        }

        private void OnRightClick(UIButton button)
        {
            StatData statData = Data as StatData;
            Game.Instance.StatsManager.SetStatValue(statData.Key, statData.IntValue - 1);
        }
    }

}
