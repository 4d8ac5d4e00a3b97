/*
 * Behavior-tree action that stores Rand.Range(m_min, m_max) in m_output and always succeeds.
 * Whether m_max itself can come out depends on Rand.Range.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetRandomInt : Action
    {
        [SerializeField]
        SharedInt m_min;
        [SerializeField]
        SharedInt m_max;
        [SharedRequired, SerializeField]
        SharedInt m_output;

        public override TaskStatus OnUpdate()
        {
            m_output.SetValue(Rand.Range(m_min.Value, m_max.Value));
            return TaskStatus.Success;
        }
    }
}
