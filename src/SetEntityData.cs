/*
 * Action task that replaces the target entity's data with the shared object when that object is an
 * EntityData. Any other type gives Failure, and so does null, because the is check is false for
 * null.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;


namespace Landetor
{
    /// <summary>
    /// Sets the EntityData in the target Entity.
    /// </summary>
    [TaskCategory("Landetor")]
    public class SetEntityData : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [SerializeField] private SharedDataObject m_data;

        public override TaskStatus OnUpdate()
        {
            if(m_data.Value is EntityData)
            {
                m_target.Value.SetData(m_data.Value as EntityData);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
