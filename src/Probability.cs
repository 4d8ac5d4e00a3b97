/*
 * A conditional that succeeds when Rand.Chance returns true for m_probability and fails otherwise,
 * calling it again on every update.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Probability : Conditional

    {
        [SerializeField]
        public SharedFloat m_probability;

        public override TaskStatus OnUpdate()
        {
            if (Rand.Chance(m_probability.Value))
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
    }
}
