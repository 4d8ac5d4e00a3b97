/*
 * Event-waiting decorator for collision events on the target entity that, for each queued event,
 * publishes the other collider entity and details of the collision's first contact point.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForCollidesEvent : WaitForEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_sourceOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_positionOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_normalOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_reflectOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.Collides;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.Collides evt = m_events[m_index] as EntityEvent.Collides;
			
			m_sourceOutput.SetValue(evt.Collider);
			
			ContactPoint contact = evt.Collision.contacts[0];
			m_positionOutput.SetValue(contact.point);
			m_normalOutput.SetValue(contact.normal);
			// The target's forward direction is mirrored about the contact normal, so forward
			// (0,0,1) against normal (0,0,-1) gives (0,0,-1).
			m_reflectOutput.SetValue(Vector3.Reflect(m_target.Value.Forward, contact.normal));
		}
	}
}
