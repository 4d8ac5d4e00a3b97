/*
 * Behavior tree action that removes one random relic from the target, whether the relic is held as
 * a status effect, an ability or equipment, and outputs the dropped entity. It gathers item data
 * from HealthExt, CasterExt and InventoryExt into one list and keeps the entries with the Relic
 * hint. It then picks one and tries each source in turn until a removal succeeds. OnEnd empties
 * the scratch lists for the next run.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskDescription("Removes a random Relic from the target.  Returns Failure if the target doesn't have any Relics.")]
    [TaskCategory("Landetor")]
    public class RemoveRelic : BehaviorDesigner.Runtime.Tasks.Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [SharedRequired]
        [SerializeField] private SharedEntity m_droppedOutput;

        private List<Entity> sCurses = new List<Entity>();
        /// <summary>
        /// Filled by the three getters in turn and cleared only in OnEnd. It must therefore be
        /// emptied between runs or old data would mix in.
        /// </summary>
        private List<ItemData> mItems = new List<ItemData>();
        private List<ItemData> mRelics = new List<ItemData>();

        public override TaskStatus OnUpdate()
        {
            // The target must carry all three extensions, since each is dereferenced below.
            var health = m_target.Value.GetExtension<HealthExt>();
            var caster = m_target.Value.GetExtension<CasterExt>();
            var inventory = m_target.Value.GetExtension<InventoryExt>();

            health.GetStatusEffectData(mItems, true);
            caster.GetAbilityData(mItems);
            inventory.GetEquipmentData(mItems);

            foreach(var item in mItems)
            {
                if((item.Hint & ItemData.ItemHint.Relic) != 0)
                {
                    mRelics.Add(item);
                }
            }

            // The relic is picked from the filtered list. An item gathered from more than one
            // source appears more than once and is proportionally more likely to be picked.
            if(mRelics.Count > 0)
            {
                var relic = mRelics[Rand.Range(0, mRelics.Count)];
                // Sources are tried in order: status effect, then ability, then equipment. A
                // missing or refused removal falls through to the next source, and Failure results
                // only if none succeeds.
                var status = health.GetStatusEffect(relic);
                Entity dropped = null;
                if(status != null)
                {
                    if(health.RemoveStatusEffect(status.Entity, true, true, out dropped))
                    {
                        m_droppedOutput.SetValue(dropped);
                        return TaskStatus.Success;
                    }
                }

                var ability = caster.GetAbility(relic);
                if(ability != null)
                {
                    if(caster.RemoveAbility(ability.Entity, true, out dropped))
                    {
                        m_droppedOutput.SetValue(dropped);
                        return TaskStatus.Success;
                    }
                }

                var equip = inventory.GetEquipment(relic);
                if(equip != null)
                {
                    if(inventory.RemoveEquipment(equip.Entity, true, out dropped))
                    {
                        m_droppedOutput.SetValue(dropped);
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Failure;
        }

        /// <summary>
        /// Runs when the task finishes, so both lists start empty on the next execution; OnUpdate
        /// never clears them itself.
        /// </summary>
        public override void OnEnd()
        {
            mItems.Clear();
            mRelics.Clear();
        }
    }
}
