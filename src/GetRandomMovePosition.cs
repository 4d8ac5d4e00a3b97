/*
 * Behavior-tree action that asks the current room for a random move destination between
 * m_minDistance and m_maxDistance from the target entity, and writes it to m_output. When
 * m_towards holds an entity, the room's towards variant is used instead, which also takes that
 * entity's position and m_angleRange.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetRandomMovePosition : Action
    {
        [RequiredField, SerializeField]
        SharedEntity m_target;
        /// <summary>
        /// These initial values of 1, 2 and 30 are passed straight to the room queries unless the
        /// fields are set otherwise.
        /// </summary>
        [SerializeField]
        SharedFloat m_minDistance = 1.0f;
        [SerializeField]
        SharedFloat m_maxDistance = 2.0f;
        [SerializeField]
        SharedFloat m_angleRange = 30.0f;
        [SharedRequired, SerializeField]
        SharedVector3 m_output;
        [SharedRequired, SerializeField]
        SharedEntity m_towards;

        public override TaskStatus OnUpdate()
        {
            Vector3 moveToPosition;

            // An empty m_towards falls back to the undirected query, which ignores m_angleRange.
            // Both branches pass the target's AgentTypeID, and the task always succeeds.
            if (m_towards.Value != null)
            {
                moveToPosition = Game.Instance.Simulation.Zone.CurrentRoom.GetRandomMovePositionTowards(m_target.Value.Position, m_towards.Value.Position, m_angleRange.Value, m_minDistance.Value, m_maxDistance.Value, m_target.Value.AgentTypeID);
            }
            else
            {
                moveToPosition = Game.Instance.Simulation.Zone.CurrentRoom.GetRandomMovePosition(m_target.Value.Position, m_minDistance.Value, m_maxDistance.Value, m_target.Value.AgentTypeID);
            }

            m_output.SetValue(moveToPosition);
            return TaskStatus.Success;
        }
    }
}
