/*
 * Action task that calls Reset on a referenced Pray task instance and then always returns Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class ResetPrayers : Action
    {
        [RequiredField]
        [SerializeField] private Pray m_prayTask = null;

        public override TaskStatus OnUpdate()
        {
            m_prayTask.Reset();

            return TaskStatus.Success;
        }        
    }
}
