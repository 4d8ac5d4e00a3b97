/*
 * Behavior-tree action that asks GameData to add m_amount to the upgrade named by m_upgrade, and
 * always succeeds.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Landetor
{
    public class IncrementUpgrade : Action
    {
        [UpgradeKey]
        [SerializeField]
        SharedString m_upgrade;

        /// <summary>
        /// Starts at 1, so an unconfigured task passes 1 to IncrementUpgradeValue.
        /// </summary>
        [SerializeField]
        SharedInt m_amount = 1;


        public override TaskStatus OnUpdate()
        {
            GameData.Instance.IncrementUpgradeValue(m_upgrade.Value, m_amount.Value);
            return TaskStatus.Success;
        }
    }
}
