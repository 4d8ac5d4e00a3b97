using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
	/// Changes the padding of the target Entity's health.
	/// Returns Failure if the target doesn't have a HealthExt
	/// </summary>
    [TaskCategory("Landetor")]
    public class ChangePadding : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [RequiredField]
        [SerializeField] private SharedEntity m_source;
        [SerializeField] private SharedInt m_amount;

        public override TaskStatus OnUpdate()
        {
            var health = m_target.Value.GetExtension<HealthExt>();
            if (health != null)
            {
                // The source entity goes to HealthExt along with the amount; the sign of the
                // amount is not checked here.
                health.ChangePadding(m_amount.Value, m_source.Value);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
