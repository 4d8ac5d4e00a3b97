/*
 * Action that stops an entity from orbiting by clearing its MoverExt orbit target. It fails
 * without a MoverExt.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Unorbit : Action
    {
        [SerializeField, RequiredField]
        private SharedEntity m_orbiter = default;

        public override TaskStatus OnUpdate()
        {
            var mover = m_orbiter.Value.GetExtension<MoverExt>();
            if (mover != null)
            {
                // A null OrbitTarget leaves the mover with nothing to orbit.
                mover.OrbitTarget = null;
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
