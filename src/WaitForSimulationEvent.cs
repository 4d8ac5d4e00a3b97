/*
 * Decorator base that queues simulation events of the type in mType and runs its child once for
 * each queued event, in order of arrival. OnStart subscribes HandleEvent, and every event that
 * passes Validate is appended to mEvents. Before each child run, Advance lets a subclass read
 * mEvents[mIndex]. OnEnd clears the queue and unsubscribes.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    public abstract class WaitForSimulationEvent : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        /// <summary>
        /// When this is true, a failing child stops further runs and makes the task report Success.
        /// </summary>
        [SerializeField]
        protected SharedBool m_endOnFailure;

        protected List<SimulationEvent> mEvents = new List<SimulationEvent>();
        protected SimulationEvent.EventType mType;
        protected bool mRegistered;
        protected int mIndex;
        protected TaskStatus mStatus;

        public override bool CanExecute()
        {
            if (m_endOnFailure.Value && mStatus == TaskStatus.Failure)
            {
                return false;
            }

            // For example, with two events queued the child runs at mIndex 0 and at mIndex 1. At
            // mIndex 2 this returns false until a third event arrives.
            return mIndex < mEvents.Count;
        }

        public override void OnChildStarted()
        {
            Advance();
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            // The index moves on only after the child finishes, so Advance in OnChildStarted reads
            // the event the child is about to use.
            mIndex++;
            mStatus = childStatus;
        }

        public override void OnAwake()
        {
            mIndex = 0;
            mStatus = TaskStatus.Inactive;
            mEvents.Clear();
        }

        public override void OnStart()
        {
            Register();
        }

        public override void OnEnd()
        {
            mIndex = 0;
            mStatus = TaskStatus.Inactive;
            mEvents.Clear();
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

        public override TaskStatus OverrideStatus(TaskStatus status)
        {
            if (m_endOnFailure.Value && mStatus == TaskStatus.Failure)
            {
                return TaskStatus.Success;
            }

            // In every other case the task stays Running, so it keeps waiting for new events after
            // the queue is used up.
            return TaskStatus.Running;
        }

        virtual protected void Advance()
        {
        }

        virtual protected bool Validate(SimulationEvent simEvent)
        {
            return true;
        }

        void HandleEvent(SimulationEvent simEvent)
        {
            if (Validate(simEvent))
            {
                mEvents.Add(simEvent);
            }
        }

        void Register()
        {
            // The flag stops a repeated OnStart from subscribing twice, and it makes later
            // Unregister calls do nothing.
            if (!mRegistered)
            {
                Game.Instance.Simulation.RegisterEvent(mType, HandleEvent);
                mRegistered = true;
            }
        }

        void Unregister()
        {
            if (mRegistered)
            {
                Game.Instance.Simulation.UnregisterEvent(mType, HandleEvent);
                mRegistered = false;
            }
        }
    }
}
