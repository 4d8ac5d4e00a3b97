/*
 * Behavior-tree action that compares the target's x and z with the current room's transform
 * position. It outputs a vector with one unit on each horizontal axis, pointing from the target's
 * quadrant back toward the room's position.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetRoomQuadrant : Action
    {
        [SerializeField, RequiredField]
        SharedEntity m_target;

        [SerializeField, SharedRequired]
        SharedVector3 m_output;

        public override TaskStatus OnUpdate()
        {
            float x = Game.Instance.Simulation.Zone.CurrentRoom.transform.position.x;
            float z = Game.Instance.Simulation.Zone.CurrentRoom.transform.position.z;

            // Each output component is +1 when the target is below the room's coordinate on that
            // axis and -1 when above. For example, a target at x 2, z 8 in a room at (5, y, 5)
            // gives (1, 0, -1).
            if (m_target.Value.Position.x < x && m_target.Value.Position.z < z)
            {
                m_output.SetValue(new Vector3(1, 0, 1));
                return TaskStatus.Success;
            }
            else if (m_target.Value.Position.x > x && m_target.Value.Position.z < z)
            {
                m_output.SetValue(new Vector3(-1, 0, 1));
                return TaskStatus.Success;
            }
            else if (m_target.Value.Position.x < x && m_target.Value.Position.z > z)
            {
                m_output.SetValue(new Vector3(1, 0, -1));
                return TaskStatus.Success;
            }
            else if (m_target.Value.Position.x > x && m_target.Value.Position.z > z)
            {
                m_output.SetValue(new Vector3(-1, 0, -1));
                return TaskStatus.Success;
            }

            // The comparisons are strict, so a target exactly on the room's x or z line matches no
            // branch and the task fails.
            return TaskStatus.Failure;
        }
    }
}
