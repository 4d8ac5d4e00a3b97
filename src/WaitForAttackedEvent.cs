/*
 * Event-waiting decorator for attacked events on the target entity that, as the child starts for
 * each queued event, writes that event's source and origin into shared outputs.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForAttackedEvent : WaitForEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_attackerOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_originOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.Attacked;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.Attacked evt = m_events[m_index] as EntityEvent.Attacked;
			
			m_attackerOutput.SetValue(evt.Source);
			m_originOutput.SetValue(evt.Origin);
		}
	}
}
