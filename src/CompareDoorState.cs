/*
 * Behavior tree condition that succeeds only while the current room of the simulation's zone has
 * exactly the configured door state. Any other state fails.
 */
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class CompareDoorState : BehaviorDesigner.Runtime.Tasks.Conditional
  {
    [UnityEngine.SerializeField]
    public Room.DoorStateType m_state;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      return Game.Instance.Simulation.Zone.CurrentRoom.DoorState != this.m_state ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
    }
  }
}
