/*
 * Behavior-tree action that halts the simulation for a span of real time. OnStart runs a coroutine
 * that pauses, waits m_seconds with WaitForSecondsRealtime so time scale has no effect, then
 * unpauses. OnUpdate returns Running while the simulation reports paused and Success once it does
 * not.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using System.Collections;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class PauseFor : Action
    {

        [SerializeField] private SharedFloat m_seconds;

        public override void OnStart()
        {
            StartCoroutine(Pause());
        }

        public override TaskStatus OnUpdate()
        {
            if (!Game.Instance.Simulation.IsPaused)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        private IEnumerator Pause()
        {
            Game.Instance.Simulation.Pause();
            yield return new WaitForSecondsRealtime(m_seconds.Value);
            Game.Instance.Simulation.Unpause();
        }
    }
}
