/*
 * Event-waiting decorator for death events on the target entity that copies each queued event's
 * position, and its killer when a killer output is bound, into shared variables.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForDiesEvent : WaitForEvent
	{
		[SerializeField]
		private SharedEntity m_killerOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_positionOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.Dies;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.Dies evt = m_events[m_index] as EntityEvent.Dies;
			
			// The killer output is optional and is skipped when unassigned or marked as none.
			if ((m_killerOutput != null) && !m_killerOutput.IsNone)
			{
				m_killerOutput.SetValue(evt.Killer);
			}
			
			m_positionOutput.SetValue(evt.Position);
		}
	}
}
