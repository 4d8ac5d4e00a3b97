/*
 * Behavior-tree action that spawns ten copies of the missile prefab at m_startPosition, each aimed
 * at the world origin, and reports Success at once without waiting for them.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class DrinkPotion : Action
    {
        [SerializeField] private SharedVector3 m_startPosition;
        [SerializeField] private MissileExt m_missile = null;

        public override TaskStatus OnUpdate()
        {
            for (int i = 0; i < 10; ++i)
            {
                MissileExt ext = GameObject.Instantiate(m_missile);
                ext.transform.position = m_startPosition.Value;
                ext.TargetPosition = Vector3.zero;
            }

            return TaskStatus.Success;
        }
    }
}
