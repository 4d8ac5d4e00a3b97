/*
 * Behavior-tree action that adds a modifier to the target entity and, when removal on complete is
 * set, strips every modifier it added once its behavior restarts or completes.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddModifier : Action
	{
		public Modifier Modifier
		{
			get
			{
				return m_modifier;
			}
		}

		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
		[SerializeField]
		private Modifier m_modifier = null;
		[SerializeField]
		private bool m_dynamicID = false;
		[SerializeField]
		private bool m_removeOnComplete = false;

		/// <summary>
		/// One ID per run; Remove takes each off the current target value and then clears the list.
		/// </summary>
		private List<string> mAddedModifierIDs = new List<string>();

		public override TaskStatus OnUpdate()
		{
			// A dynamic ID replaces the modifier's id with a fresh GUID before each add.
			if (m_dynamicID)
			{
				m_modifier.id = GUID.get();
			}
			m_target.Value.AddModifier(m_modifier);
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
				m_target.Value.RemoveModifier(mAddedModifierIDs[i]);
			}
			mAddedModifierIDs.Clear();
		}
	}
}
