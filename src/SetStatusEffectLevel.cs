using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
	/// Sets the new level of the target Entity's StatusEffectExt
	/// Returns Failure if there's no target, or it's not a status effect
	/// </summary>
    [TaskCategory("Landetor")]
    public class SetStatusEffectLevel : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [SerializeField] private SharedInt m_level;

        public override TaskStatus OnUpdate()
        {
            // The target must itself be a status effect entity with StatusEffectExt, not the
            // entity it affects.
            var ext = m_target.Value.GetExtension<StatusEffectExt>();

            if (ext != null)
            {
                ext.SetLevel(m_level.Value);
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
