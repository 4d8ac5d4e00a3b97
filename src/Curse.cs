/*
 * Behavior tree action that asks the target's health extension to add a random curse of the
 * configured type, credited to the source entity. It succeeds only when that call reports success.
 */
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class Curse : BehaviorDesigner.Runtime.Tasks.Action
  {
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private SharedEntity m_target;
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private SharedEntity m_source;
    [UnityEngine.SerializeField]
    private HealthExt.CurseType m_type;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      if (this.m_target.Value != null)
      {
        HealthExt extension = this.m_target.Value.GetExtension<HealthExt> ();
        // A null target, a target without a health extension, or a false result from
        // AddRandomCurse all lead to Failure.
        if (extension != null && extension.AddRandomCurse (this.m_type, this.m_source.Value))
          return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
      }
      return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }
  }
}
