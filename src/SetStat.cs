/*
 * Action task that reads a stat from the global StatsManager, combines it with the shared integer
 * using the operator string, and writes the result back. Returns Success every time, even when the
 * lookup fails or the operator matches no case.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Sets the stat value by the operator.
    /// Always returns Success.
    /// </summary>
    [TaskCategory("Landetor")]
    [TaskDescriptionAttribute("Always returns Success")]
    public class SetStat : Action
    {
        [RequiredField]
        [SerializeField] private StatData m_stat;
        [NumericOperator]
        [SerializeField] private SharedString m_operator;
        [SerializeField] private SharedInt m_value;

        public override TaskStatus OnUpdate()
        {
            int value;
            // Nothing is written unless the lookup succeeds, because the compound operators need
            // the current value.
            if (Game.Instance.StatsManager.GetStatValue(m_stat.Key, out value))
            {
                switch (m_operator.Value)
                {
                    case "=":
                        Game.Instance.StatsManager.SetStatValue(m_stat.Key, m_value.Value);
                        break;
                    case "+=":
                        Game.Instance.StatsManager.SetStatValue(m_stat.Key, value + m_value.Value);
                        break;
                    case "-=":
                        Game.Instance.StatsManager.SetStatValue(m_stat.Key, value - m_value.Value);
                        break;
                    case "*=":
                        Game.Instance.StatsManager.SetStatValue(m_stat.Key, value * m_value.Value);
                        break;
                    // This case label is the division-slash character, not the ASCII slash, so
                    // only that exact string matches. Integer division truncates: a current value
                    // of 9 with operand 2 stores 4.
                    case "∕=":
                        Game.Instance.StatsManager.SetStatValue(m_stat.Key, value / m_value.Value);
                        break;
                }
            }

            return TaskStatus.Success;
        }
    }
}
