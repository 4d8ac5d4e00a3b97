/*
 * Action that has one entity use another through the usee's InteractableExt.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Use : Action
    {
        [SerializeField, RequiredField]
        private SharedEntity m_usee = null;
        [SerializeField, RequiredField]
        private SharedEntity m_user = null;
        
        public override TaskStatus OnUpdate()
        {
            var interactable = m_usee.Value.GetExtension<InteractableExt>();
            if (interactable != null)
            {
                // Success requires both an InteractableExt and a true result from its Use call. A
                // refused use fails the same way as a missing extension.
                if (interactable.Use(m_user.Value))
                {
                    return TaskStatus.Success;
                }
            }
            return TaskStatus.Failure;
        }
    }
}
