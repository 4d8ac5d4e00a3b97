/*
 * Behavior-tree action that has m_interactor interact with the target's InteractableExt in the
 * configured m_state, and reports whether the interaction was accepted.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Interact : Action
    {
        [SerializeField, RequiredFieldAttribute]
        SharedEntity m_target;
        [SerializeField, RequiredFieldAttribute]
        SharedEntity m_interactor;

        [SerializeField]
        InteractableExt.InteractionState m_state;

        public override TaskStatus OnUpdate()
        {
            InteractableExt extension = m_target.Value.GetExtension<InteractableExt>();
            if (extension != null)
            {
                // The task fails both when Interact returns false and when the target has no
                // InteractableExt.
                if (extension.Interact(m_interactor.Value, m_state))
                {
                    return TaskStatus.Success;
                }
            }
            return TaskStatus.Failure;
        }
    }
}
