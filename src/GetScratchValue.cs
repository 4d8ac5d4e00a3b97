/*
 * Behavior-tree action that reads the float scratch value named by m_scratch from the target's
 * ScratchPadExt and writes it to whichever of the float and int outputs are set.
 */
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    public class GetScratchValue : Action
    {
        [SerializeField]
        [RequiredField]
        SharedEntity m_target;

        [SerializeField]
        [ScratchKey]
        SharedString m_scratch;


        [SharedRequired]
        [SerializeField]
        SharedFloat m_value;

        [SharedRequired]
        [SerializeField]
        SharedInt m_valueInt;

        public override TaskStatus OnUpdate()
        {
            ScratchPadExt pad = m_target.Value.GetExtension<ScratchPadExt>();
            if(pad != null)
            {
                // Each output is skipped when its shared variable is unset, so either one or both
                // may be used. The task succeeds whenever the pad exists.
                if (!m_value.IsNone)
                {
                    m_value.SetValue(pad.GetScratchValue(m_scratch.Value));
                }

                if (!m_valueInt.IsNone)
                {
                    // The int copy is floored, so 2.7 becomes 2 and -0.5 becomes -1.
                    m_valueInt.SetValue(Mathf.FloorToInt(pad.GetScratchValue(m_scratch.Value)));
                }

                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
