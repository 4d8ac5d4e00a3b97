/*
 * Action that unlocks a shared data object as an item in global game data.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class UnlockItem : Action
    {
        [RequiredField, SerializeField]
        private SharedDataObject m_data = null;

        public override TaskStatus OnUpdate()
        {
            // The as cast yields null for data that is not ItemData, and the task still returns
            // Success.
            GameData.Instance.Unlock(m_data.Value as ItemData);
            return TaskStatus.Success;
        }
    }
}
