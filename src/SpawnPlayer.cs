/*
 * Behavior-tree action that asks the simulation to spawn avatars with the trigger name, which
 * defaults to "spawn", and succeeds in the same update.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SpawnPlayer : Action
    {
        [SerializeField] private SharedString m_spawnTrigger = "spawn";

        public override TaskStatus OnUpdate()
        {
            Game.Instance.Simulation.SpawnAvatars(m_spawnTrigger.Value);
            return TaskStatus.Success;
        }
    }
}
