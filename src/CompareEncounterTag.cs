/*
 * Behavior tree condition that succeeds only when the encounter in the zone's current room reports
 * the configured tag. A missing tag gives Failure.
 */
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class CompareEncounterTag : BehaviorDesigner.Runtime.Tasks.Conditional
  {
    [UnityEngine.SerializeField]
    private string m_tag;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      return !Game.Instance.Simulation.Zone.CurrentRoom.Encounter.HasTag (this.m_tag) ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
    }
  }
}
