/*
 * Base for decorators that subscribe to one event type on a target entity, queue the events that
 * pass Validate, and run the child once per queued event. Subclasses set the type in OnAwake, and
 * may override Validate to filter and Advance to copy the current event's data just before each
 * child run. Subscribing happens in OnStart; OnEnd clears the queue and index and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	public abstract class WaitForEvent : BehaviorDesigner.Runtime.Tasks.Decorator
	{
		[RequiredField]
		[SerializeField]
		protected SharedEntity m_target;
		
		[SerializeField]
		protected SharedBool m_endOnFailure;
		
		protected EntityEvent.EventType m_type;
		
		protected bool m_registered;

		protected int m_index;
		
		protected TaskStatus m_status;
		
		protected List<EntityEvent> m_events;
		
		public override bool CanExecute()
		{
			if (m_endOnFailure.Value && m_status == TaskStatus.Failure)
			{
				return false;
			}
			
			// A child run is allowed only while unhandled queued events remain, so index 1 with 3
			// queued events allows another run.
			return m_index < m_events.Count;
		}
		
		public override void OnChildStarted()
		{
			Advance();
		}
		
		public override void OnChildExecuted(TaskStatus childStatus)
		{
			// Moving the index after each child run is what makes the next Advance read the
			// following queued event.
			m_index += 1;
			m_status = childStatus;
		}
		
		public override void OnAwake()
		{
			m_index = 0;
			m_status = TaskStatus.Inactive;
			m_events = new List<EntityEvent>();
		}
		
		public override void OnStart()
		{
			Register();
		}
		
		public override void OnEnd()
		{
			m_index = 0;
			m_status = TaskStatus.Inactive;
			m_events = new List<EntityEvent>();
			
			Unregister();
		}
		
		public override void OnBehaviorRestart()
		{
			Unregister();
		}

		public override void OnBehaviorComplete()
		{
			Unregister();
		}

		/// <summary>
		/// The decorator keeps reporting Running while it waits, and reports Success only once a
		/// child has failed with m_endOnFailure set.
		/// </summary>
		public override TaskStatus OverrideStatus(TaskStatus status)
		{
			if (m_endOnFailure.Value && (m_status == TaskStatus.Failure))
			{
				return TaskStatus.Success;
			}
			
			return TaskStatus.Running;
		}
		
		protected virtual void Advance()
		{
		}
		
		protected virtual bool Validate(EntityEvent entityEvent)
		{
			return true;
		}
		
		private void HandleEvent(Entity target, EntityEvent entityEvent)
		{
			if (Validate(entityEvent) == true)
			{
				m_events.Add(entityEvent);
			}
		}
		
		private void Register()
		{
			if (m_registered == false)
			{
				m_target.Value.RegisterEvent(m_type, HandleEvent);
				m_registered = true;
			}
		}
		
		private void Unregister()
		{
			if (m_registered == true)
			{
				// The target may already be gone at teardown, but the flag is still cleared.
				if (m_target.Value != null)
				{
					m_target.Value.UnregisterEvent(m_type, HandleEvent);
				}
				
				m_registered = false;
			}
		}
	}
}
