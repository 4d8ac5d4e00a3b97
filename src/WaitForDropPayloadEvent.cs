/*
 * Event-waiting decorator for drop-payload events on the target entity that copies each queued
 * event's payload entity into a shared output before the child runs.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForDropPayloadEvent : WaitForEvent
	{
		[SerializeField]
		private SharedEntity m_payloadOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.DropPayload;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.DropPayload evt = m_events[m_index] as EntityEvent.DropPayload;
			
			m_payloadOutput.SetValue(evt.Payload);
		}
	}
}
