using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tactical;

namespace Landetor
{
    /// <summary>
    /// Rebuilds the navmesh for the zone.
    /// Always returns Success.
    /// </summary>
    [TaskCategory("Landetor")]
    public class RebuildNavMesh : Action
    {
        /// <summary>
        /// The rebuild runs inside this single update, so the tree continues only after it
        /// finishes.
        /// </summary>
        public override TaskStatus OnUpdate()
        {
            Game.Instance.Simulation.RebuildNavMeshNow();
            
            return TaskStatus.Success;
        }
    }
}
