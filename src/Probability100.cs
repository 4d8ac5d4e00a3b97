/*
 * Does the same check as Probability with an integer value: succeeds when Rand.Chance returns true
 * for m_probability and fails otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Probability100 : Conditional
    {
        [SerializeField]
        public SharedInt m_probability;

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
