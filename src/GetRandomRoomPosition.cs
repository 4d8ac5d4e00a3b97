/*
 * Behavior-tree action that writes a random position in the current room to m_output, optionally
 * limited by m_walkable, and fails only when there is no current room.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetRandomRoomPosition : Action
    {
        [SerializeField]
        SharedEntity m_target;

        [RequiredField]
        [SerializeField]
        SharedVector3 m_output;

        [SerializeField]
        SharedBool m_walkable;

        public override TaskStatus OnUpdate()
        {
            if(Game.Instance.Simulation.Zone.CurrentRoom != null)
            {
                // With a target entity, the room also gets its AgentTypeID. With no target
                // variable or no entity in it, the overload without an agent type is used.
                if(m_target != null && m_target.Value != null)
                {
                    m_output.SetValue(Game.Instance.Simulation.Zone.CurrentRoom.GetRandomPosition(m_walkable.Value, m_target.Value.AgentTypeID));
                }
                else
                {
                    m_output.SetValue(Game.Instance.Simulation.Zone.CurrentRoom.GetRandomPosition(m_walkable.Value));
                }
                return TaskStatus.Success;
            }
            // With no current room the task fails and m_output is left untouched.
            return TaskStatus.Failure;
        }
    }
}
