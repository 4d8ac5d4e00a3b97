/*
 * Derives the entity's level from an XP resource in its inventory, compared against a list of
 * thresholds. The level is computed at Initialize and again whenever the entity gains that
 * resource, and a LevelUp event fires when it changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    [RequireComponent(typeof(InventoryExt))]
    public class LevelExt : Extension
    {
        [Restorable]
        [SerializeField]
        private int m_currentLevel;

        /// <summary>
        /// XP thresholds; the level counts how many of them the XP has met.
        /// </summary>
        [SerializeField]
        private List<int> m_levels;

        [ResourceRef]
        [Restorable]
        [SerializeField]
        private ResourceData m_xpResource;

        [BehaviorProperty]
        public int CurrentLevel
        {
            get
            {
                return m_currentLevel;
            }
        }

        public override void Initialize()
        {
            Entity.RegisterEvent(EntityEvent.EventType.GainsResource, OnGainsResource);

            CalculateLevel();
        }

        private void OnGainsResource(Entity target, EntityEvent entityEvent)
        {
            EntityEvent.GainsResource gainsEvent = entityEvent as EntityEvent.GainsResource;

            if (gainsEvent.ResourceData == m_xpResource)
            {
                int lastLevel = m_currentLevel;

                CalculateLevel();

                if (lastLevel != m_currentLevel)
                {
                    Entity.FireEvent(new EntityEvent.LevelUp(Entity.Position, Entity, m_currentLevel));
                }
            }
        }

        public void CalculateLevel()
        {
            InventoryExt inventoryExt = Entity.GetExtension<InventoryExt>();

            if (inventoryExt != null)
            {
                int xp = inventoryExt.GetResource(m_xpResource);

                // Counts each remaining threshold the XP reaches, starting at the current level,
                // so the level never drops. For example, thresholds [10, 30, 60] at level 0 with
                // 35 XP give level 2.
                for (int i = m_currentLevel; i < m_levels.Count; i++)
                {
                    if (xp >= m_levels[i])
                    {
                        m_currentLevel++;
                    }
                }
            }
        }
    }
}
