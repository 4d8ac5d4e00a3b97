/*
 * Event-waiting decorator for falls events on the target entity that publishes, for each queued
 * event, the hole entity, the event's position as the fall point, and its land point to shared
 * outputs.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForFallsEvent : WaitForEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_holeOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_fallPoint;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_landPoint;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.Falls;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.Falls evt = m_events[m_index] as EntityEvent.Falls;
			
			m_holeOutput.SetValue(evt.Hole);
			m_fallPoint.SetValue(evt.Position);
			m_landPoint.SetValue(evt.LandPoint);
		}
	}
}
