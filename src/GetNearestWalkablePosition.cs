/*
 * Behavior-tree action that asks Simulation for the walkable point nearest the target entity's
 * position, using the agent entity's AgentTypeID, and writes it to m_output.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetNearestWalkablePosition : Action
    {
        [RequiredField, SerializeField]
        SharedEntity m_agent;
        [RequiredField, SerializeField]
        SharedEntity m_target;
        [SharedRequired, SerializeField]
        SharedVector3 m_output;

        public override TaskStatus OnUpdate()
        {
            // Neither entity is null-checked, and the task always returns Success once the lookup
            // returns.
            m_output.SetValue(Simulation.GetNearestWalkablePosition(m_target.Value.Position, m_agent.Value.AgentTypeID));
            return TaskStatus.Success;
        }

    }
}
