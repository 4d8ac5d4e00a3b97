/*
 * Behavior tree action that succeeds when the entity stored under a scratch key on the target's
 * scratch pad extension equals the configured entity.
 */
using UnityEngine;

namespace Landetor
{
  public class CompareScratchEntityValue : BehaviorDesigner.Runtime.Tasks.Action
  {
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private SharedEntity m_target;
    [UnityEngine.SerializeField]
    [ScratchKey]
    private BehaviorDesigner.Runtime.SharedString m_scratch;
    [UnityEngine.SerializeField]
    private SharedEntity m_value;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      ScratchPadExt extension = this.m_target.Value.GetExtension<ScratchPadExt> ();
      // The == uses whatever equality the Entity type defines. A target without a scratch pad
      // extension fails before any lookup is made.
      return extension != null && extension.GetScratchEntity (this.m_scratch.Value) == this.m_value.Value ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }
  }
}
