/*
 * Action task that writes the shared theme string onto the encounter of the current zone's current
 * room, then always returns Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SetEncounterTheme : Action
    {
        [SerializeField] private SharedString m_theme;

        public override TaskStatus OnUpdate()
        {
            Game.Instance.Simulation.Zone.CurrentRoom.Encounter.Theme = m_theme.Value;

            return TaskStatus.Success;
        }
    }
}
