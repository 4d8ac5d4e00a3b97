/*
 * Condition task that casts the shared data object to ItemData and reports its unlocked flag.
 * Success only when the cast works and the item is unlocked; null or non-item data gives Failure.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;


namespace Landetor
{
    /// <summary>
    /// Returns succes if the target has been unlocked, otherwise Failure.
    /// </summary>
    [TaskCategory("Landetor")]
    public class IsUnlocked : Action
    {
        [SerializeField] private SharedDataObject m_target;

        public override TaskStatus OnUpdate()
        {
            var target = m_target.Value as ItemData;
            if (target != null)
            {
                if (!target.IsUnlocked)
                {
                    return TaskStatus.Failure;
                }
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
