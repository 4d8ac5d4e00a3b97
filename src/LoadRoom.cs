/*
 * Behavior-tree action that asks the current zone to load the named room with the given encounter
 * tags and entrance entity. It reports Success right after the call without checking the outcome.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class LoadRoom : Action
    {
        [SerializeField] private SharedString m_roomName;
        [SerializeField] private SharedString m_encounterTags;
        [SerializeField, RequiredField] private SharedEntity m_entrance = null;

        public override TaskStatus OnUpdate()
        {
            Game.Instance.Simulation.Zone.LoadRoom(m_roomName.Value, m_encounterTags.Value, m_entrance.Value);

            return TaskStatus.Success;
        }

    }
}
