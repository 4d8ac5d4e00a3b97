/*
 * Behavior-tree check on the GameData value of the upgrade named by m_upgrade. It succeeds when
 * the value is above zero, or when it is at or below zero if m_invert is set.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class HasUpgrade : Action
    {
        [SerializeField]
        [UpgradeKey]
        SharedString m_upgrade;
        [SerializeField]
        SharedBool m_invert;

        public override TaskStatus OnUpdate()
        {
            int value = GameData.Instance.GetUpgradeValue(m_upgrade.Value);
            // For example, a value of 3 succeeds normally and fails when inverted.
            if (m_invert.Value ? value <= 0 : value > 0)
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
    }
}
