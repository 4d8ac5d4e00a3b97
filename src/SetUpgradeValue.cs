/*
 * Changes a saved upgrade value by applying the chosen operator to its current value and the given
 * operand, then reports Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	public class SetUpgradeValue : Action {
		[NumericOperator]
		[SerializeField]
		SharedString
		    m_operator = "=";

		[UpgradeKey]
		[SerializeField]
		SharedString
		    m_upgrade;

		[SerializeField]
		SharedInt
		    m_value;

		public override TaskStatus OnUpdate() {
			int currentValue = GameData.Instance.GetUpgradeValue(m_upgrade.Value);

			// An operator that matches no label leaves the upgrade unchanged but still reports
			// Success. Division is integer, so 7 divided by 2 stores 3, and a zero operand throws.
			switch (m_operator.Value) {
				case "=":
					GameData.Instance.SetUpgradeValue(m_upgrade.Value, m_value.Value);
					break;
				case "+=":
					GameData.Instance.SetUpgradeValue(m_upgrade.Value, currentValue + m_value.Value);
					break;
				case "-=":
					GameData.Instance.SetUpgradeValue(m_upgrade.Value, currentValue - m_value.Value);
					break;
				case "*=":
					GameData.Instance.SetUpgradeValue(m_upgrade.Value, currentValue * m_value.Value);
					break;
				case "∕=":
					GameData.Instance.SetUpgradeValue(m_upgrade.Value, currentValue / m_value.Value);
					break;
			}

			return TaskStatus.Success;
		}
	}
}
