/*
 * Event-waiting decorator that listens for audio marker events on the target entity and queues
 * only those whose name equals the configured name.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForAudioMarkerEvent : WaitForEvent
	{
		[SerializeField]
		private SharedString m_name;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.AudioMarker;
			
			base.OnAwake();
		}
		
		protected override bool Validate(EntityEvent entityEvent)
		{
			EntityEvent.AudioMarker evt = entityEvent as EntityEvent.AudioMarker;
			
			return evt.Name == m_name.Value;
		}
	}
}
