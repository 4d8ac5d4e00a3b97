/*
 * Behavior-tree task that waits for prompted entity events of the prompt type set in m_promptType.
 * Advance copies the prompting entity and the position of the event at m_index into shared
 * variables.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForPromptedEvent : WaitForEvent
    {
        [RequiredField]
        [SerializeField]
        SharedEntity m_prompterOutput;

        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        /// <summary>
        /// This is the only prompt type accepted. Events of any other type fail Validate.
        /// </summary>
        [SerializeField]
        InteractableExt.PromptType m_promptType;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Prompted;
            base.OnAwake();
        }

        protected override bool Validate(EntityEvent entityEvent)
        {
            EntityEvent.Prompted prompted = entityEvent as EntityEvent.Prompted;
            // An event with a different PromptType returns false, even when it comes from the same
            // entity.
            return prompted.PromptType == m_promptType;
        }

        protected override void Advance()
        {
            var prompted = m_events[m_index] as EntityEvent.Prompted;
            // Both outputs are written with no None check, so both must be bound in the graph.
            m_prompterOutput.SetValue(prompted.Prompter);
            m_positionOutput.SetValue(prompted.Position);
        }
    }
}
