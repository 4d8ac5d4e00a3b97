/*
 * Action task that picks one of an item's two pickup behaviors and runs it through the global
 * BehaviorTreeRunner with the self and target entities. It returns the runner's status.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
	/// Runs the pickup behavior for the item.
    /// 
    /// Returns Failure if the data is not an item.
	/// </summary>
	[TaskCategory("Landetor")]
    public class RunItemPickup : Action
    {
        public enum PickupType
        {
            Primary,
            Secondary,
        }

        [SerializeField] private SharedDataObject m_data;
        [SerializeField] private PickupType m_type;
        [RequiredField]
        [SerializeField] private SharedEntity m_self;
        [RequiredField]
        [SerializeField] private SharedEntity m_target;

        public override TaskStatus OnUpdate()
        {
            var data = m_data.Value as ItemData;
            if(data != null)
            {
                // Primary selects PickedUpBehavior; any other value, here only Secondary, selects
                // SecondaryPickedUpBehavior.
                return Game.Instance.BehaviorTreeRunner.Run(m_type == PickupType.Primary ? data.PickedUpBehavior : data.SecondaryPickedUpBehavior, m_self.Value, m_target.Value);
            }
            return TaskStatus.Failure;
        }
    }
}
