/*
 * Behavior tree condition that compares the enemy chance of the current room's encounter with a
 * shared float, using a selectable operator. The chance is read fresh from the simulation's zone
 * on every update. Each case returns Success only when its comparison holds, and an unknown
 * operator value fails.
 */
namespace Landetor
{
  public class CompareEnemyChance : BehaviorDesigner.Runtime.Tasks.Conditional
  {
    [UnityEngine.SerializeField]
    public BehaviorDesigner.Runtime.Tasks.Unity.Math.FloatComparison.Operation m_operation;
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedFloat m_value;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      float enemyChance = Game.Instance.Simulation.Zone.CurrentRoom.Encounter.EnemyChance;
      switch (this.m_operation)
      {
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.FloatComparison.Operation.LessThan:
          // If either side is NaN, every ordered comparison is false, so the ordered cases return
          // Failure, while NotEqualTo below returns Success.
          return !(enemyChance < this.m_value.Value) ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.FloatComparison.Operation.LessThanOrEqualTo:
          return !(enemyChance <= this.m_value.Value) ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.FloatComparison.Operation.EqualTo:
          // Equality is exact with no tolerance: a chance of 0.25 matches only a value of exactly
          // 0.25.
          return enemyChance != this.m_value.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.FloatComparison.Operation.NotEqualTo:
          return enemyChance == this.m_value.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.FloatComparison.Operation.GreaterThanOrEqualTo:
          return !(enemyChance >= this.m_value.Value) ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        case BehaviorDesigner.Runtime.Tasks.Unity.Math.FloatComparison.Operation.GreaterThan:
          return !(enemyChance > this.m_value.Value) ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure : BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        // An operator value outside the six named cases ends here with Failure.
        default:
          return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
      }
    }
  }
}
