/*
 * Event-waiting decorator for dropped events on the target entity that copies each queued event's
 * dropping entity and position into shared outputs before the child runs.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForDroppedEvent : WaitForEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_dropperOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_positionOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.Dropped;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.Dropped evt = m_events[m_index] as EntityEvent.Dropped;
			
			m_dropperOutput.SetValue(evt.Dropper);
			m_positionOutput.SetValue(evt.Position);
		}
	}
}
