/*
 * Behavior tree action that splits the shared input string at colons and writes the first two
 * pieces into the two shared output strings.
 */
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class SplitString : BehaviorDesigner.Runtime.Tasks.Action
  {
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedString m_input;
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedString m_output1;
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedString m_output2;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      string[] strArray = this.m_input.Value.Split (':');
      // An input with no colon gives a single piece and fails, leaving both outputs untouched. The
      // input "a:b:c" succeeds with "a" and "b", and "c" is dropped.
      if (strArray.Length <= 1)
        return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
      this.m_output1.SetValue (strArray[0]);
      this.m_output2.SetValue (strArray[1]);
      return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
    }
  }
}
