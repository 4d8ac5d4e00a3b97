/*
 * An event wait for Unequipped events built on WaitForEvent; for each event it advances to, it
 * writes the unequipping entity and the event position into the shared outputs.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForUnequippedEvent : WaitForEvent
	{
		[SharedRequired, UnityEngine.SerializeField]
		private SharedEntity m_unequipperOutput;

		[SharedRequired, UnityEngine.SerializeField]
		private BehaviorDesigner.Runtime.SharedVector3 m_positionOutput;


		public override void OnAwake()
		{
			// The event type is assigned before base.OnAwake runs, so the base already sees it.
			m_type = EntityEvent.EventType.Unequipped;
			base.OnAwake();
		}


		protected override void Advance()
		{
			// The assert is only compiled when DEBUG is defined; the cast below yields null if the
			// event is of another type.
			System.Diagnostics.Debug.Assert(m_events[m_index] is EntityEvent.Unequipped);

			var e = m_events[m_index] as EntityEvent.Unequipped;
			m_unequipperOutput.SetValue(e.Unequipper);
			m_positionOutput.SetValue(e.Position);
		}
	}
}
