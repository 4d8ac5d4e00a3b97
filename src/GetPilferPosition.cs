/*
 * Behavior-tree action that looks for a random position in the current room that is at least
 * m_minDistance from every item and every avatar in the simulation. It tries up to ten random
 * positions and writes the first one that passes both distance checks into m_output.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetPilferPosition : Action
    {
        [SerializeField]
        SharedFloat m_minDistance;

        [RequiredField, SerializeField]
        SharedVector3 m_output;

        public override TaskStatus OnUpdate()
        {
            Vector3? output = null;

            // Each attempt draws a new position, and output is reset to null as soon as any item
            // or avatar lies closer than m_minDistance. With no items or avatars, the first
            // candidate always wins.
            for (int attempt = 0; attempt < 10; attempt++)
            {
                output = Game.Instance.Simulation.Zone.CurrentRoom.GetRandomPosition(true);

                for (int n = 0; n < Game.Instance.Simulation.Items.Count; n++)
                {
                    // The distance is a full 3D Vector3.Distance, so height differences count, and
                    // a distance exactly equal to m_minDistance passes.
                    if (Vector3.Distance(output.Value, Game.Instance.Simulation.Items[n].Position) < m_minDistance.Value)
                    {
                        output = null;
                        break;
                    }
                }

                // Avatars are checked only when no item has already rejected the candidate.
                if (output != null)
                {
                    for (int n = 0; n < Game.Instance.Simulation.Avatars.Count; n++)
                    {
                        if (Vector3.Distance(output.Value, Game.Instance.Simulation.Avatars[n].Position) < m_minDistance.Value)
                        {
                            output = null;
                            break;
                        }
                    }
                }

                if(output != null)
                {
                    m_output.SetValue(output.Value);
                    return TaskStatus.Success;
                }
            }

            // All ten candidates were rejected, so the task fails and m_output keeps its old
            // value.
            return TaskStatus.Failure;
        }

    }
}
