using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Works somewhat like a parallel, but will only do the tasks provided once per invocation.
    /// Should consist of synchronous tasks, because there is currently no way to know when
    /// the synchronous tasks are complete.
    /// </summary>
    [TaskCategory("Landetor")]
    public class DoAbility : Composite
    {
        private int m_currentChildIndex;        // current child task that is being executed
        private TaskStatus m_executionStatus;   // current return status of the child task

        public override int CurrentChildIndex()
        {
            return m_currentChildIndex;
        }

        public override bool CanExecute()
        {
            // Runs children in order and stops after the first failure, like a sequence, but each
            // runs once per invocation.
            return m_currentChildIndex < children.Count && !(m_executionStatus == TaskStatus.Failure);
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            // Walks the finished child's subtree; the child index then advances so each child runs
            // once.
            CompleteTask(Children[m_currentChildIndex]);
            m_currentChildIndex++;
            m_executionStatus = childStatus;
        }

        /// <summary>
        /// On abort, resumes at the aborting child and clears the stored status so a past failure
        /// does not block it.
        /// </summary>
        public override void OnConditionalAbort(int childIndex)
        {
            m_currentChildIndex = childIndex;
            m_executionStatus = TaskStatus.Inactive;
        }

        public override void OnEnd()
        {
            // Resets so the next invocation starts again at the first child.
            m_currentChildIndex = 0;
            m_executionStatus = TaskStatus.Inactive;
        }

        private void CompleteTask(Task task)
        {
            if (task is ParentTask ptask)
            {
                foreach (var child in ptask.Children)
                {
                    CompleteTask(child);
                }
            }
        }
    }
}
