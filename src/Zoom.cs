/*
 * Behavior-tree action that calls the camera controller's zoom with the shared amount and duration
 * and returns Success in that same update.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Zoom : Action
    {
        [SerializeField] private SharedFloat m_amount;
        [SerializeField] private SharedFloat m_duration;

        public override TaskStatus OnUpdate()
        {
            Game.Instance.Simulation.CameraController.ZoomInOut(m_amount.Value, m_duration.Value);
            return TaskStatus.Success;
        }
    }
}
