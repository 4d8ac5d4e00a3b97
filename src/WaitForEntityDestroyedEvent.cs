/*
 * Waits on entity destroyed simulation events through the WaitForSimulationEvent base, writing
 * each queued event's destroyed entity to the output when that output is bound.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForEntityDestroyedEvent : WaitForSimulationEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_entityOutput;
		
		public override void OnAwake()
		{
			mType = SimulationEvent.EventType.EntityDestroyed;
			
			base.OnAwake();
		}
		
		protected override void Advance()
		{
			SimulationEvent.EntityDestroyed evt = mEvents[mIndex] as SimulationEvent.EntityDestroyed;
			
			if ((m_entityOutput != null) && !m_entityOutput.IsNone)
			{
				m_entityOutput.SetValue(evt.Target);
			}
		}
	}
}
