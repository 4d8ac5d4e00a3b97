/*
 * An event wait for Used events built on WaitForEvent; for each event it advances to, it writes
 * the using entity into a shared output.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForUsedEvent : WaitForEvent
	{
		[SharedRequired, UnityEngine.SerializeField]
		private SharedEntity m_userEvent;


		public override void OnAwake()
		{
			// The event type is assigned before base.OnAwake runs, so the base already sees it.
			m_type = EntityEvent.EventType.Used;
			base.OnAwake();
		}


		protected override void Advance()
		{
			System.Diagnostics.Debug.Assert(m_events[m_index] is EntityEvent.Used);

			var e = m_events[m_index] as EntityEvent.Used;
			m_userEvent.SetValue(e.User);
		}
	}
}
