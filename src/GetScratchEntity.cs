/*
 * Behavior-tree action that reads the entity stored under m_key in the target's ScratchPadExt and
 * writes it to m_output.
 */
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    public class GetScratchEntity : Action
    {
        [SerializeField]
        [RequiredField]
        SharedEntity m_target;

        [SerializeField]
        [ScratchKey]
        SharedString m_key;

        [SerializeField]
        [SharedRequired]
        SharedEntity m_output;

        public override TaskStatus OnUpdate()
        {
            ScratchPadExt pad = m_target.Value.GetExtension<ScratchPadExt>();
            if(pad != null)
            {
                // The task succeeds whatever the pad returns, including null. Only a target
                // without a ScratchPadExt fails.
                m_output.SetValue(pad.GetScratchEntity(m_key.Value));

                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
