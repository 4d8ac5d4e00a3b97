/*
 * Behavior-tree check that succeeds when the target's scratch value for m_scratch is positive.
 * With m_invert set, it succeeds when the value is zero or negative instead.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class HasScratch : Action
    {
        [SerializeField, RequiredField]
        SharedEntity m_target;
        [SerializeField, ScratchKey]
        SharedString m_scratch;
        [SerializeField]
        SharedBool m_invert;

        public override TaskStatus OnUpdate()
        {
            var extension = m_target.Value.GetExtension<ScratchPadExt>();
            if (extension != null)
            {
                float result = extension.GetScratchValue(m_scratch.Value);
                // Inversion swaps the test rather than the result, so a value of 0 passes when
                // inverted and fails otherwise.
                if (m_invert.Value ? result <= 0 : result > 0)
                {
                    return TaskStatus.Success;
                }
                else
                {
                    return TaskStatus.Failure;
                }
            }
            // A target without a ScratchPadExt fails even when m_invert is set.
            return TaskStatus.Failure;
        }
    }
}
