/*
 * Behavior-tree action that sets the camera light view's dark flag from the shared bool and always
 * succeeds in one update.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SetDark : Action
    {
        [SerializeField] private SharedBool m_dark;

        public override TaskStatus OnUpdate()
        {
            Game.Instance.Simulation.CameraController.LightView.Dark = m_dark.Value;
            return TaskStatus.Success;
        }
    }
}
