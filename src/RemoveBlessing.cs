/*
 * Behavior tree action that removes one randomly chosen blessing status effect from the target and
 * outputs the entity dropped by the removal. It collects every status effect whose item data
 * carries the Blessing hint flag, picks one at random, and asks HealthExt to remove it. The task
 * fails if the target has no HealthExt, holds no blessing, or the removal is refused.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskDescription("Removes a random Blessing from the target.  Returns Failure if the target doesn't have any Blessings.")]
    [TaskCategory("Landetor")]
    public class RemoveBlessing : BehaviorDesigner.Runtime.Tasks.Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [SharedRequired]
        [SerializeField] private SharedEntity m_droppedOutput;

        /// <summary>
        /// Scratch list reused across updates. It is cleared at the start of each scan, so entries
        /// from an earlier tick never carry over.
        /// </summary>
        private List<Entity> sBlessings = new List<Entity>();

        public override TaskStatus OnUpdate()
        {
            var health = m_target.Value.GetExtension<HealthExt>();
            if(health != null)
            {
                sBlessings.Clear();
                foreach(var status in health.StatusEffects)
                {
                    var data = status.Entity.Data as ItemData;
                    // Hint is a flag set, so an item carrying several hints still counts as long
                    // as the Blessing bit is present.
                    if(data != null && (data.Hint & ItemData.ItemHint.Blessing) != 0)
                    {
                        sBlessings.Add(status.Entity);
                    }
                }

                if(sBlessings.Count > 0)
                {
                    Entity dropped;
                    // If RemoveStatusEffect returns false, the task falls through to Failure and
                    // m_droppedOutput keeps its previous value.
                    if(health.RemoveStatusEffect(sBlessings[Rand.Range(0, sBlessings.Count)], true, true, out dropped))
                    {
                        m_droppedOutput.SetValue(dropped);
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Failure;
        }
    }
}
