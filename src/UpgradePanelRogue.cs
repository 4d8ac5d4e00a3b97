/*
 * The Rogue-mode upgrade panel. It is active only in Rogue mode and reads upgrade levels and
 * deltas from the entity's ScratchPadExt, returning 0 when that extension is absent. It also adds
 * a bottle upgrade entry chosen by level from its own list, and the bottle entry's OnFocused event
 * gets the supplied button handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Landetor
{
    public class UpgradePanelRogue : UpgradePanelBase
    {
        [Header("Bottle")]
        [SerializeField]
        private List<UpgradeData> m_bottles = null;
        [SerializeField]
        private UpgradeListItem m_bottleUpgrade = null;

        public UpgradeListItem BottleUpgrade { get { return m_bottleUpgrade; } }

        protected override int GetUpgradeValue(string key)
        {
            // Reads mEntity, so it is only valid after the base Initialize has set it.
            ScratchPadExt scratchPad = mEntity.GetExtension<ScratchPadExt>();
            if (scratchPad != null)
            {
                return scratchPad.GetScratchValueInt(key);
            }
        
            return 0;
        }
        
        protected override int GetUpgradeDelta(string key)
        {
            ScratchPadExt scratchPad = mEntity.GetExtension<ScratchPadExt>();
            if (scratchPad != null)
            {
                return scratchPad.GetScratchDelta(key);
            }
        
            return 0;
        }

        public override void Initialize(Entity entity, UnityAction<UIButton> buttonEvent)
        {
            // Outside Rogue mode the panel is hidden and nothing is initialized.
            gameObject.SetActive(Game.Instance.Mode == Game.GameMode.Rogue);
            if (gameObject.activeSelf)
            {
                base.Initialize(entity, buttonEvent);

                ScratchPadExt scratchPad = entity.GetExtension<ScratchPadExt>();
                if (scratchPad != null)
                {
                    // m_bottles[0] only supplies the key, and the level indexes the list; for
                    // example, level 1 shows m_bottles[1].
                    UpgradeData bottleData = m_bottles[0];
                    int bottleLevel = GetUpgradeValue(bottleData.Upgrade);
                    m_bottleUpgrade.Initialize(m_bottles[bottleLevel]);
                    m_bottleUpgrade.SetLevel(bottleLevel);
                
                    // A listener is added on every Initialize call, and nothing here removes it.
                    m_bottleUpgrade.OnFocused.AddListener(buttonEvent);
                }
            }
        }
    }
}
