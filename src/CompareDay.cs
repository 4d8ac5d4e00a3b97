/*
 * Checks whether today's local month and day equal m_month and m_day, ignoring the year, and
 * returns Success on a match unless m_invert flips the result.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	public class CompareDay : BehaviorDesigner.Runtime.Tasks.Conditional
	{
		[SerializeField]
		private BehaviorDesigner.Runtime.SharedInt m_month;

		[SerializeField]
		private BehaviorDesigner.Runtime.SharedInt m_day;

		[SerializeField]
		private BehaviorDesigner.Runtime.SharedBool m_invert;

		public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
		{
			// Example: month 12 and day 25 succeed on the 25th of December in any year; with
			// m_invert set they fail on that day and succeed on every other day.
			if(DateTime.Now.Month == m_month.Value && DateTime.Now.Day == m_day.Value)
			{
				return m_invert.Value ? TaskStatus.Failure : TaskStatus.Success;
			}
			return m_invert.Value ? TaskStatus.Success : TaskStatus.Failure;
		}
	}
}
