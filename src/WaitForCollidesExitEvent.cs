/*
 * Event-waiting decorator for collision-exit events on the target entity that, as the child starts
 * for each queued event, copies the other collider entity and the event position into shared
 * outputs.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForCollidesExitEvent : WaitForEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_sourceOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_positionOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.ExitCollides;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.ExitCollides evt = m_events[m_index] as EntityEvent.ExitCollides;
			
			m_sourceOutput.SetValue(evt.Collider);
			m_positionOutput.SetValue(evt.Position);
		}
	}
}
