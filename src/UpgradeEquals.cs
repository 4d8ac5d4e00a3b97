/*
 * Action that checks whether a named upgrade's stored value in game data exactly equals a shared
 * integer.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class UpgradeEquals : Action
    {
        [SerializeField, UpgradeKey]
        private SharedString m_upgrade = null;
        [SerializeField]
        private SharedInt m_value = null;

        public override TaskStatus OnUpdate()
        {
            // The value is looked up by the shared string key on every tick, so later upgrades
            // change the result.
            var result = GameData.Instance.GetUpgradeValue(m_upgrade.Value);
            if (result != m_value.Value)
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
