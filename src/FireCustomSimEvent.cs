/*
 * Behavior-tree action that on start fires a named custom simulation event carrying the entity
 * running the tree and m_data. Only OnStart is overridden, so the status comes from the base
 * OnUpdate.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class FireCustomSimEvent : Action
    {
        [SerializeField] private SharedString m_name;
        [SerializeField, SharedRequired] private SharedEntity m_data;

        public override void OnStart()
        {
            Entity entity = GetComponent<Entity>();

            Game.Instance.Simulation.FireEvent(new SimulationEvent.Custom(m_name.Value, entity, m_data.Value));
        }
    }
}
