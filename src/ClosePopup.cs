/*
 * Looks up the popup registered under m_id and closes it, succeeding only when such a popup exists
 * and failing otherwise.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ClosePopup : BehaviorDesigner.Runtime.Tasks.Action
	{
		[SerializeField]
		private string m_id;

		public override TaskStatus OnUpdate()
		{
			Popup popup = Game.Instance.PopupManager.GetPopup(m_id);

			if(popup != null)
			{
				popup.Close();

				return TaskStatus.Success;
			}
			
			return TaskStatus.Failure;
		}
	}
}
