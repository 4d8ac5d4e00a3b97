/*
 * Behavior tree action that reads a numeric value stored under a scratch key on the target's
 * scratch pad extension. It compares that value with a shared integer through a selectable
 * operator. The scratch value is a float and the operand is an int, so the int is widened to float
 * before each comparison. Without a scratch pad extension, or with an unhandled operator, the task
 * fails.
 */
using UnityEngine;

namespace Landetor
{
  public class CompareScratchValue : BehaviorDesigner.Runtime.Tasks.Action
  {
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private SharedEntity m_target;
    [ScratchKey]
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedString m_scratch;
    [UnityEngine.SerializeField]
    public BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation m_operation;
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedInt m_value;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      ScratchPadExt extension = this.m_target.Value.GetExtension<ScratchPadExt> ();
      if (extension != null)
      {
        // Because the comparison is done in float, fractional scratch values count: 2.5 with
        // GreaterThan 2 succeeds, and 2.5 with LessThanOrEqualTo 2 fails.
        float scratchValue = extension.GetScratchValue (this.m_scratch.Value);
        switch (this.m_operation)
        {
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.LessThan:
            // The negated form means a NaN scratch value fails every ordered case.
            if (!(scratchValue < this.m_value.Value))
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.LessThanOrEqualTo:
            if (!(scratchValue <= this.m_value.Value))
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.EqualTo:
            // Equality is exact, so a scratch value of 2.0001 is not equal to 2 and gives Failure.
            if (scratchValue != this.m_value.Value)
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.NotEqualTo:
            if (scratchValue == this.m_value.Value)
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.GreaterThanOrEqualTo:
            if (!(scratchValue >= this.m_value.Value))
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.GreaterThan:
            if (!(scratchValue > this.m_value.Value))
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
      }
      // Reached when the target has no scratch pad extension or the operator matches none of the
      // six cases.
      return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }
  }
}
