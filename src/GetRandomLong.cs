/*
 * Behavior tree action that picks a random long from a shared minimum up to a shared maximum and
 * writes it to a shared output.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Random=System.Random;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class GetRandomLong : Action
	{
		[SerializeField] private SharedLong m_min;
		[SerializeField] private SharedLong m_max;
		[SharedRequired]
		[SerializeField] private SharedLong m_output;

		public override TaskStatus OnUpdate()
		{
			// Adding 1 to the float upper bound lets truncation reach max, and Math.Min pulls
			// anything above max back down. For example, min 2 and max 5 sample up to 6 and
			// truncate to 2..5. Large longs lose precision on the way through float.
			m_output.SetValue(System.Math.Min((long)Rand.Range((float)m_min.Value, (float)m_max.Value + 1f), m_max.Value));
			return TaskStatus.Success;
		}
	}
}
