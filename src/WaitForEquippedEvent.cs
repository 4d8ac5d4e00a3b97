/*
 * Event-waiting decorator for equipped events on the target entity that copies each queued event's
 * equipping entity and position into shared outputs before the child runs.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForEquippedEvent : WaitForEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_equipperOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_positionOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.Equipped;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.Equipped evt = m_events[m_index] as EntityEvent.Equipped;
			
			m_equipperOutput.SetValue(evt.Equipper);
			m_positionOutput.SetValue(evt.Position);
		}
	}
}
