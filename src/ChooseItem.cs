/*
 * Behavior-tree action that opens a choose-item popup for the avatar in OnStart, then polls it
 * each update. While the popup's Hint is null or empty, the task keeps running. Once it is set,
 * the chosen item is written to m_itemOputput. The task then succeeds if an item was picked and
 * fails if none was.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ChooseItem : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_avatar;

		[SerializeField]
		private SharedBool m_optional = true;

		[EnumFlagsObject]
		[SerializeField]
		private ItemData.ItemHint m_hint = ItemData.ItemHint.Relic;

		[SerializeField]
		private SharedBool m_forAltar;

		[SerializeField]
		private CostExt.CostType m_costType;

		[CostModifierKeyObject]
		[SerializeField]
		private SharedString m_costModifierKey;

		[SharedRequired]
		[SerializeField]
		private SharedDataObject m_itemOputput;

		private ChooseItemPopup mPopup;

		public override void OnStart()
		{
			base.OnStart();

			// The popup prefab is loaded from Resources each time the task starts.
			Popup popup = Resources.Load<Popup>("UI/Popups/ChooseItem/ChooseItemPopup");
			// The single cost modifier key is wrapped in a one-element list.
			var data = new ChooseItemPopup.ChooseItemData(m_hint, m_costType, new List<string>{ m_costModifierKey.Value }, 
				m_optional.Value, m_forAltar.Value);
			// The as-cast yields null if the created popup is not a ChooseItemPopup.
			mPopup = Game.Instance.PopupManager.CreatePopup(popup, data, m_avatar.Value, m_avatar.Value.Position, 
				m_avatar.Value) as ChooseItemPopup;
		}

		public override TaskStatus OnUpdate()
		{
			if (!string.IsNullOrEmpty(mPopup.Hint))
			{
				// Written even when Item is null, so the output never keeps an earlier choice.
				m_itemOputput.SetValue(mPopup.Item);
				if (mPopup.Item != null)
				{
					return TaskStatus.Success;
				}
				return TaskStatus.Failure;
			}
			return TaskStatus.Running;
		}
	}
}
