/*
 * Behavior-tree action that calls Game.Instance.GameOver with the m_win flag and reports Success
 * straight after.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GameOver : Action
    {
        [SerializeField] private SharedBool m_win;

        public override TaskStatus OnUpdate()
        {
            Game.Instance.GameOver(m_win.Value);
            return TaskStatus.Success;
        }
    }
}
