/*
 * Action task that asks the Simulation to load the assigned ZoneData, entering from the set
 * direction (Up unless changed) and passing an empty string as the third argument. Failure only
 * when no zone is assigned.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;


namespace Landetor
{
    /// <summary>
    /// Loads a zone into the simulation.
    /// </summary>
    [TaskCategory("Landetor")]
    public class LoadZone : Action
    {
        [SerializeField] private Direction m_direction = Direction.Up;
        [SerializeField] private ZoneData m_zone = null;

        public override TaskStatus OnUpdate()
        {
            if (m_zone != null)
            {
                Game.Instance.Simulation.LoadZone(m_zone, m_direction, "");
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
