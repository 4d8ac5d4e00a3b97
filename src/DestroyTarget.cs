/*
 * Behavior-tree action that destroys what m_target holds: a GameObject goes to Unity's
 * Object.Destroy, and an Entity goes to the simulation's DestroyEntity.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class DestroyTarget : Action
    {
        [SerializeField, RequiredField] private SharedVariable m_target = null;

        public override TaskStatus OnUpdate()
        {
            // Any other SharedVariable type fails. A SharedEntity holding null still reports
            // Success without destroying anything.
            if (m_target is SharedGameObject)
            {
                SharedGameObject go = m_target as SharedGameObject;
                UnityEngine.Object.Destroy(go.Value);
                return TaskStatus.Success;
            }
            else if (m_target is SharedEntity)
            {
                SharedEntity entity = m_target as SharedEntity;
                if (entity.Value != null)
                {
                    Game.Instance.Simulation.DestroyEntity(entity.Value);
                }
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
