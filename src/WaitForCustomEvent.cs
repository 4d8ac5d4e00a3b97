/*
 * Event-waiting decorator for custom events on the target entity that queues only events whose
 * name equals the configured name, and copies each one's data entity and position to shared
 * outputs before its child run.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForCustomEvent : WaitForEvent
	{
		[SerializeField]
		private SharedString m_name;
		
		[SerializeField]
		private SharedEntity m_dataOutput;
		
		[SerializeField]
		private SharedVector3 m_positionOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.Custom;
			
			base.OnAwake();
		}
		
		protected override bool Validate(EntityEvent entityEvent)
		{
			EntityEvent.Custom evt = entityEvent as EntityEvent.Custom;
			
			return evt.Name == m_name.Value;
		}
		
		protected override void Advance()
		{
			EntityEvent.Custom evt = m_events[m_index] as EntityEvent.Custom;
			
			m_dataOutput.SetValue(evt.Data);
			m_positionOutput.SetValue(evt.Position);
		}
	}
}
