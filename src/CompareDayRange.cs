/*
 * Succeeds while the local clock lies between midnight at the start of the configured date and the
 * same time m_daysDuration days later, with both ends included.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	public class CompareDayRange : BehaviorDesigner.Runtime.Tasks.Conditional
	{
		[SerializeField]
		private BehaviorDesigner.Runtime.SharedInt m_year;

		[SerializeField]
		private BehaviorDesigner.Runtime.SharedInt m_month;

		[SerializeField]
		private BehaviorDesigner.Runtime.SharedInt m_day;

		[SerializeField]
		private BehaviorDesigner.Runtime.SharedInt m_daysDuration;

		public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
		{
			// An impossible date, such as month 13 or day 0, makes the DateTime constructor throw.
			var start = new DateTime(m_year.Value, m_month.Value, m_day.Value);
			// Example: day 20 with a duration of 3 ends at midnight at the start of day 23, so any
			// time after 00:00:00 on day 23 fails.
			var end = start.AddDays(m_daysDuration.Value);

			if(start <= DateTime.Now && DateTime.Now <= end)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
