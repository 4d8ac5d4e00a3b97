/*
 * Behavior tree action that fetches the Entity component from a shared game object and stores it
 * in a shared entity variable.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SetEntity : Action
    {
        [SerializeField] private SharedGameObject m_input;
        [SerializeField] private SharedEntity m_output;

        public override TaskStatus OnUpdate()
        {
            if(m_input.Value != null)
            {
                // GetComponent returns null when the object has no Entity, so the output can
                // become null while the task still succeeds. Only a null input object fails.
                m_output.Value = m_input.Value.GetComponent<Entity>();
                return TaskStatus.Success;
            }
            else return TaskStatus.Failure;
		}
	}
}
