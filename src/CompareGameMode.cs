/*
 * Behavior-tree condition that succeeds when the game's current mode equals the configured mode,
 * or differs from it when the invert flag is set, and fails otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class CompareGameMode : Conditional
    {
        [SerializeField] public Game.GameMode m_mode;
        [SerializeField] private SharedBool m_invert;

        public override TaskStatus OnUpdate()
        {
            if (m_invert.Value ? Game.Instance.Mode != m_mode : Game.Instance.Mode == m_mode)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
