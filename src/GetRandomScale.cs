/*
 * Behavior-tree action that outputs a vector with y fixed at 1 and x and z forming a random
 * unit-length direction in the horizontal plane.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetRandomScale : Action
    {
        [SharedRequired, SerializeField]
        SharedVector3 m_output;

        public override TaskStatus OnUpdate()
        {
            // Normalizing the point inside the circle puts x and z on the unit circle; for
            // example, (0.3, 0.4) becomes (0.6, 0.8).
            Vector2 xz = Rand.InsideUnitCircle.normalized;
            m_output.SetValue(new Vector3(xz.x, 1, xz.y));
            return TaskStatus.Success;
        }
    }
}
