/*
 * The Story-mode upgrade panel. It is active only in Story mode and reads levels and deltas from
 * the global GameData rather than from the entity. It also adds a sack upgrade entry picked from
 * SackUpgrades by the current level, and the sack entry's OnFocused event gets the given button
 * handler.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Landetor
{
    public class UpgradePanelStory : UpgradePanelBase
    {
        [SerializeField]
        private UpgradeListItem m_sackUpgrade = null;

        protected override int GetUpgradeValue(string key)
        {
            return GameData.Instance.GetUpgradeValue(key);
        }
        
        protected override int GetUpgradeDelta(string key)
        {
            return GameData.Instance.GetUpgradeDelta(key);
        }

        public override void Initialize(Entity entity, UnityAction<UIButton> buttonEvent)
        {
            // Outside Story mode the panel stays hidden and the base initialization is skipped.
            gameObject.SetActive(Game.Instance.Mode == Game.GameMode.Story);
            if (gameObject.activeSelf)
            {
                base.Initialize(entity, buttonEvent);
                
                UpgradeData sackData = GameData.Instance.SackUpgrades[0] as UpgradeData;
                // Entry 0 only supplies the key; for example, a value of 1 shows SackUpgrades[1]
                // at level 1.
                int sackLevel = GetUpgradeValue(sackData.Upgrade);
                m_sackUpgrade.Initialize(GameData.Instance.SackUpgrades[sackLevel] as EntityData);
                m_sackUpgrade.SetLevel(sackLevel);
                
                // A listener is added on every Initialize call, and nothing here removes it.
                m_sackUpgrade.OnFocused.AddListener(buttonEvent);
            }
        }
    }
}
