/*
 * Behavior tree action that succeeds when the target entity's item extension has data whose hint
 * flags share at least one bit with the configured hint mask.
 */
using UnityEngine;

namespace Landetor
{
  public class CompareItemType : BehaviorDesigner.Runtime.Tasks.Action
  {
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private SharedEntity m_target;
    [UnityEngine.SerializeField]
    private ItemData.ItemHint m_hint;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      ItemExt extension = this.m_target.Value.GetExtension<ItemExt> ();
      // A missing extension or missing item data gives Failure. A hint mask of None always ANDs to
      // None, so it always fails.
      return extension != null && extension.Data != null && (extension.Data.Hint & this.m_hint) != ItemData.ItemHint.None ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }
  }
}
