using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Sets the current health of the target.
    /// Returns Failure if the target doesn't have a HealthExt
    /// </summary>
    [TaskCategory("Landetor")]
    public class SetCurrentHP : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [SerializeField] private SharedInt m_amount;

        public override TaskStatus OnUpdate()
        {
            var health = m_target.Value.GetExtension<HealthExt>();
            if (health != null)
            {
                // The amount is handed to HealthExt unchanged; this task applies no clamping of
                // its own.
                health.SetCurrentHP(m_amount.Value);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
