/*
 * Action that stops all audio on a shared target entity through its AudioExt. It fails if the
 * target or its extension is absent.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class StopAudio : Action
    {
        [SerializeField, RequiredField]
        private SharedEntity m_target = null;
        
        public override TaskStatus OnUpdate()
        {
            // Checks both the shared variable and the entity it holds, because either can be null.
            if (m_target == null || m_target.Value == null)
            {
                Debug.Break();
                return TaskStatus.Failure;
            }
            // Debug.Break only pauses the editor, so a missing target returns failure above
            // before this dereference.
            var audio = m_target.Value.GetExtension<AudioExt>();
            // Success requires an AudioExt on the entity, and an entity without one fails.
            if (audio != null)
            {
                audio.StopAll();
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
