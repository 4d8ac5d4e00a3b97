/*
 * Drives a BookPopup after the base popup handling. Two axes cycle tabs and sub-tabs, and a close
 * action shuts the popup.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class BookPopupContext : PopupContext
	{
		[Header("Navigation")]
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_pageAction = 30;

		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_subpageAction = 53;

		[Header("Secondary")]
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_closeAction = 56;

		public override void Tick(SimulationPlayer player) {
			base.Tick(player);

			BookPopup bookPopup = mPopup as BookPopup;

			float navigation = player.Input.GetAxis(m_pageAction);
			float prevNavigation = player.Input.GetAxisPrev(m_pageAction);

			// Fires only when the axis was exactly 0 last frame, so a held stick steps once. For
			// example, prev 0 and now 0.4 gives CycleTabs(1), while prev 0 and now -0.7 gives
			// CycleTabs(-1).
			if (prevNavigation == 0.0f && navigation != 0.0f) {
				bookPopup.CycleTabs(navigation > 0.0f ? 1 : -1);
			}
			
			float subnavigation = player.Input.GetAxis(m_subpageAction);
			float prevSubnavigation = player.Input.GetAxisPrev(m_subpageAction);

			if (prevSubnavigation == 0.0f && subnavigation != 0.0f) {
				bookPopup.CycleSubTabs(subnavigation > 0.0f ? 1 : -1);
			}

			if (player.Input.GetButtonDown(m_closeAction)) {
				bookPopup.Close("");
			}
		}
	}
}
