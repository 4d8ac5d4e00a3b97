/*
 * Behavior-tree action that registers a cost modifier with the global resource manager and, if
 * asked, removes every modifier it registered when its behavior restarts or completes.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddGlobalCostModifier : Action
	{
		public ResourceManager.ResourceModifier Modifier
		{
			get
			{
				return m_modifier;
			}
		}

		[UnityEngine.SerializeField]
		private ResourceManager.ResourceModifier m_modifier = null;
		[UnityEngine.SerializeField]
		private bool m_dynamicID = false;
		[UnityEngine.SerializeField]
		private bool m_removeOnComplete = false;

		/// <summary>
		/// IDs registered by this task, one per run; Remove unregisters each and then clears the
		/// list.
		/// </summary>
		private List<string> mAddedModifierIDs = new List<string>();

		public override TaskStatus OnUpdate()
		{
			// With a dynamic ID the modifier gets a fresh GUID on each run, so each recorded ID
			// differs.
			if (m_dynamicID)
			{
				m_modifier.id = GUID.get();
			}
			Game.Instance.ResourceManager.AddGlobalCostModifier(m_modifier);
			mAddedModifierIDs.Add(m_modifier.id);
			return TaskStatus.Success;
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
			for (int i = 0; i < mAddedModifierIDs.Count; ++i)
			{
				Game.Instance.ResourceManager.RemoveGlobalCostModifier(mAddedModifierIDs[i]);
			}
			mAddedModifierIDs.Clear();
		}
	}
}
