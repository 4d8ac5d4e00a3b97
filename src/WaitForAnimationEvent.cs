/*
 * Event-waiting decorator that listens for animation events on the target entity and queues only
 * those whose name equals the configured name.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForAnimationEvent : WaitForEvent
	{
		[SerializeField]
		private SharedString m_name;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.Animation;
			
			base.OnAwake();
		}
		
		protected override bool Validate(EntityEvent entityEvent)
		{
			EntityEvent.Animation evt = entityEvent as EntityEvent.Animation;
			
			return evt.Name == m_name.Value;
		}
	}
}
