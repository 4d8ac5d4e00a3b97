/*
 * Event-waiting decorator for deals-damage events on the target entity that publishes each queued
 * event's victim, damage amount and damage type to shared outputs before the child runs.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForDealsDamageEvent : WaitForEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_victimOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedInt m_amountOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedInt m_typeOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.DealsDamage;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.DealsDamage evt = m_events[m_index] as EntityEvent.DealsDamage;
			
			m_victimOutput.SetValue(evt.Victim);
			
			// The amount is written only when this output is assigned and not marked as none.
			if ((m_amountOutput != null) && !m_amountOutput.IsNone)
			{
				m_amountOutput.SetValue(evt.DamageAmount);
			}
			
			m_typeOutput.SetValue(evt.DamageType);
		}
	}
}
