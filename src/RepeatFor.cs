/*
 * Keeps rerunning its child until the time summed across its runs reaches m_duration, measured
 * with Time.time from OnStart.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    [TaskIcon("{SkinColor}RepeaterIcon.png")]
    public class RepeatFor : BehaviorDesigner.Runtime.Tasks.Decorator
    {
		[SerializeField] private SharedFloat m_duration;
		[SerializeField] private SharedBool m_endOnFailure;

		private float m_start;
		private float m_timer;

		public override bool CanExecute()
		{
			return m_timer < m_duration.Value;
		}

		public override void OnChildExecuted(TaskStatus childStatus)
		{
			// Adds the time since the last start or completion. With duration 2 and completions at
			// 0.5, 1.3 and 2.1 seconds, it stops after the third. A child that finishes in the
			// same frame adds nothing.
			m_timer += Time.time - m_start;
			m_start = Time.time;
        }

        public override void OnStart()
        {
            m_start = Time.time;
            m_timer = 0;
        }

		public override void OnEnd()
		{
			m_start = 0;
            m_timer = 0;
		}

        public override TaskStatus Decorate(TaskStatus status)
        {
			// Filling the timer makes CanExecute false, so a failed run ends the loop; the status
			// still passes through.
			if(status == TaskStatus.Failure && m_endOnFailure.Value == true)
			{
				m_timer = m_duration.Value;
            }
            else if (BehaviorManager.instance.ExecutionsPerTick == BehaviorManager.ExecutionsPerTickType.RetryUntilFailedDetectStale)
            {
                if (status == TaskStatus.Success || status == TaskStatus.Failure)
                {
                    if (CanExecute() == true)
                    {
                        return TaskStatus.Running;
                    }
                }
            }
            return status;
        }
    }
}
