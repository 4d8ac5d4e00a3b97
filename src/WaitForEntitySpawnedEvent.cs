/*
 * Waits on entity spawned simulation events through the WaitForSimulationEvent base, queuing only
 * spawns that pass the tag filter and copying each one's spawned entity and position into shared
 * outputs.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor/Events")]
	public class WaitForEntitySpawnedEvent : WaitForSimulationEvent
	{
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_entityOutput;
		
		[SharedRequired]
		[SerializeField]
		private SharedVector3 m_positionOutput;
		
    	/// <summary>
    	/// Optional tag that spawned entities must carry to be queued.
    	/// </summary>
    	[SerializeField]
		private SharedString m_tag;
		
		public override void OnAwake()
		{
			mType = SimulationEvent.EventType.EntitySpawned;

			base.OnAwake();
		}

		protected override bool Validate(SimulationEvent simEvent)
		{
			SimulationEvent.EntitySpawned evt = simEvent as SimulationEvent.EntitySpawned;
			
			// A null or empty tag accepts every spawn; otherwise the spawned entity must have that
			// tag.
			return string.IsNullOrEmpty(m_tag.Value) || evt.Target.HasTag(m_tag.Value);
		}
		
		protected override void Advance()
		{
			SimulationEvent.EntitySpawned evt = mEvents[mIndex] as SimulationEvent.EntitySpawned;
			
			if ((m_entityOutput != null) && !m_entityOutput.IsNone)
			{
				m_entityOutput.SetValue(evt.Target);
			}
			
			m_positionOutput.SetValue(evt.Position);
		}
	}
}
