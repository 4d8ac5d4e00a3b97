/*
 * Behavior tree action that first tries to unequip whatever occupies index 0 of the "extra"
 * equipment slot in the target's inventory. If that does not succeed, it falls back to the
 * inventory's own active-potion unequip. Either path succeeding gives Success.
 */
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class UnequipActivePotion : BehaviorDesigner.Runtime.Tasks.Action
  {
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private SharedEntity m_target;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      InventoryExt extension = this.m_target.Value.GetExtension<InventoryExt> ();
      if (extension != null)
      {
        EquipmentExt equipment = extension.GetEquipment ("extra", 0);
        if (equipment != null)
        {
          // AutoDrop is set to false before UnequipEquipment is called, and it stays false even if
          // that call fails.
          equipment.AutoDrop = false;
          Entity entity;
          if (extension.UnequipEquipment ("extra", 0, out entity))
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
        // Reached when index 0 of "extra" is empty or unequipping it returned false.
        if (extension.UnequipActivePotion ())
          return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
      }
      return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }
  }
}
