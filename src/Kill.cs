/*
 * Marks an entity as dead and records a single killer entity as both the origin and the source of
 * the kill.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Kill : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_killee;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_killer;

		public override TaskStatus OnUpdate()
		{
			m_killee.Value.KillerOrigin = m_killer.Value;
			m_killee.Value.KillerSource = m_killer.Value;
			m_killee.Value.Alive = false;
			return TaskStatus.Success;
		}
	}
}
