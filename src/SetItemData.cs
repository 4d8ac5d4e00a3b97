/*
 * Behavior-tree action that hands the shared data object to the target's item extension,
 * succeeding if that extension exists and failing otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SetItemData : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [SerializeField] private SharedDataObject m_data;

        public override TaskStatus OnUpdate()
        {
            var ext = m_target.Value.GetExtension<ItemExt>();
            if (ext != null)
            {
                // A data object that is not ItemData is passed on as null.
                ext.SetData(m_data.Value as ItemData);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
