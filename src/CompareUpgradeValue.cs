/*
 * Behavior tree condition that looks up an upgrade value by key from the global game data and
 * compares it with a shared integer using a selectable operator. Each case returns Failure when
 * its comparison does not hold and Success otherwise. An operator outside the six handled values
 * fails.
 */
namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class CompareUpgradeValue : BehaviorDesigner.Runtime.Tasks.Conditional
  {
    [UpgradeKey]
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedString m_upgrade;
    [UnityEngine.SerializeField]
    public BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation m_operation;
    [UnityEngine.SerializeField]
    public BehaviorDesigner.Runtime.SharedInt m_value;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      // The value is fetched from game data on every update, so a change to the upgrade is seen on
      // the next tick without restarting the task.
      int upgradeValue = GameData.Instance.GetUpgradeValue (this.m_upgrade.Value);
      switch (this.m_operation)
      {
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.LessThan:
          // LessThan example: upgrade value 2 against 3 succeeds. Value 3 against 3 fails, because
          // 3 >= 3.
          return upgradeValue >= this.m_value.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.LessThanOrEqualTo:
          return upgradeValue > this.m_value.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.EqualTo:
          return upgradeValue != this.m_value.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.NotEqualTo:
          return upgradeValue == this.m_value.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.GreaterThanOrEqualTo:
          // GreaterThanOrEqualTo example: value 3 against 3 succeeds, and 2 against 3 fails.
          return upgradeValue < this.m_value.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation.GreaterThan:
          return upgradeValue <= this.m_value.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        // Unknown operator values fail rather than defaulting to any comparison.
        default:
          return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
      }
    }
  }
}
