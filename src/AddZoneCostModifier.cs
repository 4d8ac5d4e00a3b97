/*
 * Behavior-tree action that adds a cost modifier to the current zone's data and can remove the
 * ones it added when its behavior restarts or completes.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddZoneCostModifier : Action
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
		/// IDs added by this task, one per run; Remove asks the zone data to drop each.
		/// </summary>
		private List<string> mAddedModifierIDs = new List<string>();

		public override TaskStatus OnUpdate()
		{
			// A dynamic ID gives the modifier a fresh GUID before each add.
			if (m_dynamicID)
			{
				m_modifier.id = GUID.get();
			}
			Game.Instance.Simulation.Zone.Data.AddCostModifier(m_modifier);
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
			// Removal goes to whichever zone is current at that moment.
			foreach (var item in mAddedModifierIDs)
			{
				Game.Instance.Simulation.Zone.Data.RemoveCostModifier( item );
			}
		}
	}
}
