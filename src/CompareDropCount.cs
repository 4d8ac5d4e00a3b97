/*
 * Behavior tree condition that compares an item's drop count with a shared integer using a
 * selectable comparison operator. Each update reads the shared data object as item data. If the
 * object is not item data, or the operator matches no case, the task fails. Otherwise each case
 * returns Success only when its comparison holds.
 */
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class CompareDropCount : BehaviorDesigner.Runtime.Tasks.Conditional
  {
    [UnityEngine.SerializeField]
    private SharedDataObject m_data;
    [UnityEngine.SerializeField]
    public BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation m_operation;
    [UnityEngine.SerializeField]
    public BehaviorDesigner.Runtime.SharedInt m_count;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      // The "as" cast yields null for a null value or for a data object of another type, and that
      // null falls through to the Failure at the end.
      ItemData itemData = this.m_data.Value as ItemData;
      if (itemData != null)
      {
        switch (this.m_operation)
        {
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.LessThan:
            // LessThan example: a drop count of 3 against 5 gives Success. A drop count of 5
            // against 5 gives Failure, because 5 >= 5.
            if (itemData.DropCount >= this.m_count.Value)
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.LessThanOrEqualTo:
            if (itemData.DropCount > this.m_count.Value)
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.EqualTo:
            if (itemData.DropCount != this.m_count.Value)
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.NotEqualTo:
            if (itemData.DropCount == this.m_count.Value)
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.GreaterThanOrEqualTo:
            // GreaterThanOrEqualTo example: a drop count of 5 against 5 succeeds, and 4 against 5
            // fails.
            if (itemData.DropCount < this.m_count.Value)
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
          case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.GreaterThan:
            if (itemData.DropCount <= this.m_count.Value)
              return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
      }
      // Reached when the data is not item data or the operator is outside the six handled values.
      return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }
  }
}
