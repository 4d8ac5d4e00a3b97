/*
 * Behavior-tree action that adds a resource modifier to the target's inventory extension and can
 * remove the ones it added when its behavior restarts or completes.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddResourceModifier : Action
	{
		public ResourceManager.ResourceModifier Modifier
		{
			get
			{
				return m_modifier;
			}
		}

		[RequiredField]
		[UnityEngine.SerializeField]
		private SharedEntity m_target = null;
		[UnityEngine.SerializeField]
		private ResourceManager.ResourceModifier m_modifier = null;
		[UnityEngine.SerializeField]
		private bool m_dynamicID = false;
		[UnityEngine.SerializeField]
		private bool m_removeOnComplete = false;

		/// <summary>
		/// IDs added by this task, one per successful run.
		/// </summary>
		private List<string> mAddedModifierIDs = new List<string>();

		public override TaskStatus OnUpdate()
		{
			InventoryExt inventory = m_target.Value.GetExtension<InventoryExt>();
			if (inventory != null)
			{
				// The fresh GUID is assigned only after an inventory is found, so a failing run
				// leaves the modifier's id unchanged.
				if (m_dynamicID)
				{
					m_modifier.id = GUID.get();
				}
				inventory.AddResourceModifier(m_modifier);
				mAddedModifierIDs.Add(m_modifier.id);
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}

		public override void OnBehaviorRestart()
		{
			if (m_removeOnComplete)
			{
				Remove();
			}
		}

		public override void OnBehaviorComplete()
		{
			if (m_removeOnComplete)
			{
				Remove();
			}
		}

		private void Remove()
		{
			// Removal re-reads the inventory from the current target value; if that entity no
			// longer has one, nothing is removed.
			InventoryExt inventory = m_target.Value.GetExtension<InventoryExt>();
			if (inventory != null)
			{
				foreach (var id in mAddedModifierIDs)
				{
					inventory.RemoveResourceModifier(id);
				}
			}
		}
	}
}
