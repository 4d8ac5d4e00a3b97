/*
 * Behavior-tree action that adds m_amount to the scratch value named by m_scratch on the target's
 * ScratchPadExt.
 */
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    public class IncrementScratch : Action
    {
        [SerializeField]
        [RequiredField]
        SharedEntity m_target;

        [SerializeField]
        [ScratchKey]
        SharedString m_scratch;

        /// <summary>
        /// Starts at 1, and a negative amount is passed to the pad unchanged.
        /// </summary>
        [SerializeField]
        SharedInt m_amount = 1;

        public override TaskStatus OnUpdate()
        {
            ScratchPadExt pad = m_target.Value.GetExtension<ScratchPadExt>();
            if(pad != null)
            {
                pad.IncrementScratchValue(m_scratch.Value, m_amount.Value);

                return TaskStatus.Success;
            }

            // A target without a ScratchPadExt fails, and nothing is incremented.
            return TaskStatus.Failure;
        }
    }
}
