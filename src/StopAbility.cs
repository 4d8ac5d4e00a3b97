/*
 * Behavior tree action that asks the target entity's caster extension to stop the ability in the
 * named slot.
 */
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class StopAbility : BehaviorDesigner.Runtime.Tasks.Action
  {
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private SharedEntity m_target;
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedString m_slot;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      CasterExt extension = this.m_target.Value.GetExtension<CasterExt> ();
      // Succeeds only when the extension exists and StopAbility returns true. A missing caster
      // extension gives Failure.
      return extension != null && extension.StopAbility (this.m_slot.Value) ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }
  }
}
