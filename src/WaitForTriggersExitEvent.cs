/*
 * An event wait for ExitTriggers events built on WaitForEvent; for each event it advances to, it
 * writes the trigger entity and the event position into the shared outputs.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForTriggersExitEvent : WaitForEvent
	{
		[SharedRequired, UnityEngine.SerializeField]
		private SharedEntity m_sourceOutput;

		[SharedRequired, UnityEngine.SerializeField]
		private BehaviorDesigner.Runtime.SharedVector3 m_positionOutput;


		public override void OnAwake()
		{
			// The event type is assigned before base.OnAwake runs, so the base already sees it.
			m_type = EntityEvent.EventType.ExitTriggers;
			base.OnAwake();
		}


		protected override void Advance()
		{
			// The assert is only compiled when DEBUG is defined; the cast below yields null if the
			// event is of another type.
			System.Diagnostics.Debug.Assert(m_events[m_index] is EntityEvent.ExitTriggers);

			var e = m_events[m_index] as EntityEvent.ExitTriggers;
			m_sourceOutput.SetValue(e.Trigger);
			m_positionOutput.SetValue(e.Position);
		}
	}
}
