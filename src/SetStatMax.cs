using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;


namespace Landetor
{
    /// <summary>
    /// Sets the stat value only if the value is bigger than the current value.
    /// Always returns Success.
    /// </summary>
    [TaskCategory("Landetor")]
    [TaskDescriptionAttribute("Always returns Success")]
    public class SetStatMax : Action
    {
        [RequiredField]
        [SerializeField] private StatData m_stat;
        [SerializeField] private SharedInt m_value;

        public override TaskStatus OnUpdate()
        {
            int value;
            // Only raises the value: with a stored 5, a value of 8 writes 8, and 3 or 5 changes
            // nothing.
            if (Game.Instance.StatsManager.GetStatValue(m_stat.Key, out value) && m_value.Value > value)
            {
                Game.Instance.StatsManager.SetStatValue(m_stat.Key, m_value.Value);
            }

            return TaskStatus.Success;
        }
    }
}
