/*
 * Keeps one item held by the entity's CarryExt, chosen by upgrade levels. The item comes either
 * from the flat list indexed by one upgrade's level, or from the first eligible entry across
 * several per-upgrade sequences. A sold-out entity is spawned when every sequence is exhausted.
 * When a held item dies it is dropped unused, and after the populate delay the next item is
 * spawned.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Landetor
{
[RequireComponent(typeof(CarryExt))]
public class ItemSequenceExt : Extension
{
    [Serializable]
    public class SequenceData
    {
        /// <summary>
        /// Upgrade whose current level indexes into items.
        /// </summary>
        [Upgrade] public string upgrade;
        public List<ItemData> items;
    }

    [Upgrade]
    [SerializeField] string m_upgrade;
    [SerializeField] ItemExt m_template;
    [SerializeField] Entity m_soldOutPrefab;
    [SerializeField] List<ItemData> m_items;
    [SerializeField] List<SequenceData> m_sequence;
    /// <summary>
    /// Seconds between a held item dying and its replacement appearing.
    /// </summary>
    [SerializeField] float m_populateDelay = 1f;
    
    /// <summary>
    /// Counts down only after an item dies. Zero or below means no replacement is pending.
    /// </summary>
    float mTimer;
    CarryExt mCarryExt;

    public override void Initialize()
    {
        mCarryExt = Entity.GetExtension<CarryExt>();
    }

    public override void Setup()
    {
        PopulateNextItem();
    }

    public override void Process()
    {
        if (mTimer > 0f)
        {
            mTimer -= Time.deltaTime;
            if (mTimer <= 0f)
            {
                PopulateNextItem();
            }
        }
    }

    void PopulateNextItem()
    {
        // A non-empty flat list takes precedence, and m_sequence is then ignored.
        if (m_items.Count > 0)
        {
            int level = GameData.Instance.GetUpgradeValue(m_upgrade);
            // Level 2 with three items spawns items[2]. Level 3 or higher spawns nothing, and no
            // sold-out entity either.
            if (level < m_items.Count)
            {
                using (new ItemExt.ItemDataScope(m_items[level]))
                {
                    Entity item = Game.Instance.Simulation.SpawnEntity(m_template.Entity, Entity.Position, Quaternion.identity, -1, null, transform.parent);
                    item.RegisterEvent(EntityEvent.EventType.Dies, OnItemDies);
                    mCarryExt.Carry(item);
                }
            }
        }
        else if (m_sequence.Count > 0)
        {
            bool soldOut = true;

            foreach (var sequence in m_sequence)
            {
                if (sequence != null)
                {
                    int level = GameData.Instance.GetUpgradeValue(sequence.upgrade);
                    if (level < sequence.items.Count)
                    {
                        // A sequence counts as not sold out even when its current item cannot
                        // drop. So one blocked sequence suppresses the sold-out entity without
                        // spawning anything.
                        soldOut = false;
                        ItemData itemData = sequence.items[level];
                        if (itemData != null && itemData.CanDrop(out ItemData.DropResult dropResult))
                        {
                            using (new ItemExt.ItemDataScope(itemData))
                            {
                                Entity item = Game.Instance.Simulation.SpawnEntity(m_template.Entity, Entity.Position, Quaternion.identity, -1, null, transform.parent);
                                item.RegisterEvent(EntityEvent.EventType.Dies, OnItemDies);
                                mCarryExt.Carry(item);
                                // Stops at the first sequence that spawns, so list order sets
                                // priority.
                                break;
                            }
                        }
                    }
                }
            }

            if (soldOut && m_soldOutPrefab != null)
            {
                // The sold-out entity gets no Dies subscription, so this extension never replaces
                // it.
                Entity item = Game.Instance.Simulation.SpawnEntity(m_soldOutPrefab, Entity.Position, Quaternion.identity, -1, null, transform.parent);
                mCarryExt.Carry(item);
            }
        }
    }

    void OnItemDies(Entity target, EntityEvent entityEvent)
    {
        // Drop the item without using it.
        mCarryExt.Drop(false);

        target.UnregisterEvent(EntityEvent.EventType.Dies, OnItemDies);
        // Arming the timer lets Process call PopulateNextItem once it runs out.
        mTimer = m_populateDelay;
    }
}
}
