/*
 * Behavior-tree action that lowers a global upgrade value by m_amount (default 1) by passing the
 * negated amount to GameData's increment method; it always reports Success.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    public class DecrementUpgrade : Action
    {
        [SerializeField, UpgradeKey] private SharedString m_upgrade;
        [SerializeField] private SharedInt m_amount = 1;

        public override TaskStatus OnUpdate()
        {
            GameData.Instance.IncrementUpgradeValue(m_upgrade.Value, -m_amount.Value);

            return TaskStatus.Success;
        }
    }
}
