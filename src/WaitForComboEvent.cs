/*
 * Event-waiting decorator for combo events on the target entity that, as the child starts for each
 * queued event, copies the comboing entity and the combo count into shared outputs.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForComboEvent : WaitForEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_comboerOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedInt m_countOutput;
		
		public override void OnAwake()
		{
			base.m_type = EntityEvent.EventType.Combo;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			EntityEvent.Combo evt = m_events[m_index] as EntityEvent.Combo;
			
			m_comboerOutput.SetValue(evt.Comboer);
			m_countOutput.SetValue(evt.Count);
		}
	}
}
