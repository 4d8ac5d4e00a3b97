/*
 * Action task that passes the referenced external behavior tree, along with the self and target
 * entities, to the global BehaviorTreeRunner. It returns whatever status the runner reports, so
 * this task's result follows that run.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tactical;

namespace Landetor
{
    /// <summary>
	/// Runs the specified behavior tree as a coroutine.
	/// </summary>
	[TaskCategory("Landetor")]
    public class RunAsyncBehavior : Action
    {
        [RequiredField]
        [SerializeField] private ExtendedExternalBehaviorTree m_behavior;
        [SerializeField] private SharedEntity m_self;
        [SerializeField] private SharedEntity m_target;

        public override TaskStatus OnUpdate()
        {
            return Game.Instance.BehaviorTreeRunner.Run(m_behavior, m_self.Value, m_target.Value);
        }
    }
}
