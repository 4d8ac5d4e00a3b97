/*
 * Behavior-tree action that appends the configured spawn table to the target's loot extension,
 * failing when the target has none; running it again adds the table again.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddLoot : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
		[RequiredField]
		[SerializeField]
		private Spawner.SpawnTable m_loot = null;

		public override TaskStatus OnUpdate()
		{
			var lootExt = m_target.Value.GetExtension<LootExt>();
			if (lootExt != null)
			{
				lootExt.SpawnTables.Add(m_loot);
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
