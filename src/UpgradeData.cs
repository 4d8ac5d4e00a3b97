/*
 * Item asset extended with an upgrade string, a link to a next UpgradeData so assets can form a
 * chain, and a flag for showing the level.
 */
using UnityEngine;

namespace Landetor
{
    public class UpgradeData : ItemData
    {
        [Header("Upgrade Data")]
        [SerializeField] [Upgrade] string m_upgrade;
        [SerializeField] UpgradeData      m_next;
        [SerializeField] bool             m_showLevel;

        public string Upgrade => m_upgrade;
        public UpgradeData Next => m_next;
        public bool ShowLevel => m_showLevel;
        
        
    }
}
