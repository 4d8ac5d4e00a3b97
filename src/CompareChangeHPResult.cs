/*
 * Behavior tree condition that succeeds when the two shared change-HP results have at least one
 * bit in common, and fails when their bitwise AND is zero.
 */
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class CompareChangeHPResult : BehaviorDesigner.Runtime.Tasks.Conditional
  {
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedChangeHPResult m_changeHPResult;
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedChangeHPResult m_compareTo;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      // Example: values 6 and 4 give an AND of 4, so Success; values 2 and 4 give zero, so
      // Failure.
      return (this.m_changeHPResult.Value & this.m_compareTo.Value) == 0 ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
    }
  }
}
