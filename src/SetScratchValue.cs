/*
 * Action that reads a float from the target's scratch pad, combines it with m_value using the
 * operator string, and writes the result back under the same key.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	public class SetScratchValue : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[ScratchKey]
		[SerializeField]
		private SharedString m_key;

		[NumericOperator]
		[SerializeField]
		private SharedString m_operator;

		[SerializeField]
		private SharedFloat m_value;

		public override TaskStatus OnUpdate()
		{
			ScratchPadExt scratchExt = m_target.Value.GetExtension<ScratchPadExt>();
			if(scratchExt != null)
			{
				float currentValue = scratchExt.GetScratchValue(m_key.Value);
				float newValue = GetValue(currentValue);

				scratchExt.SetScratchValue(m_key.Value, newValue);

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}

		/// <summary>
		/// An operator that matches no case returns the current value unchanged. For example, with
		/// a current value of 4 and m_value 2, "+=" gives 6, "*=" gives 8 and "=" gives 2.
		/// </summary>
		public float GetValue(float value)
		{
			switch(m_operator.Value)
			{
				case "=":
					return m_value.Value;
				case "+=":
					return value + m_value.Value;
				case "-=":
					return value - m_value.Value;
				case "*=":
					return value * m_value.Value;
				case "∕=":
					return value / m_value.Value;
			}

			return value;
		}
	}
}
