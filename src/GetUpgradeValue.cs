/*
 * Behavior-tree action that copies the value GameData holds for the upgrade named by m_upgrade
 * into m_value, and always succeeds.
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
    public class GetUpgradeValue : Action
    {

        [SerializeField]
        [UpgradeKey]
        SharedString m_upgrade;

        [SerializeField]
        [SharedRequired]
        SharedInt m_value;

        public override TaskStatus OnUpdate()
        {
            // The key is passed on without any check, and the task succeeds whatever value comes
            // back.
            m_value.SetValue(GameData.Instance.GetUpgradeValue(m_upgrade.Value));
            return TaskStatus.Success;
        }
    }
}
