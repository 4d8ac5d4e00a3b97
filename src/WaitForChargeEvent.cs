/*
 * Event-waiting decorator for ability charge events on the target entity that, as the child starts
 * for each queued event, publishes that event's charge level to a shared float.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForChargeEvent : WaitForEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedFloat m_chargeLevelOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.AbilityCharge;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.AbilityCharge evt = m_events[m_index] as EntityEvent.AbilityCharge;
			
			m_chargeLevelOutput.SetValue(evt.ChargeLevel);
		}
	}
}
