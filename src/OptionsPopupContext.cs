/*
 * Pages an OptionsPopup left or right from one axis, and pages its input remapper from a second
 * axis. Both run after the base popup handling.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class OptionsPopupContext : PopupContext
	{
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_pageAction = 30;

		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_subpageAction = 53;

		public override void Tick(SimulationPlayer player) {
			base.Tick(player);

			OptionsPopup optionsPopup = mPopup as OptionsPopup;

			float navigation = player.Input.GetAxis(m_pageAction);
			float prevNavigation = player.Input.GetAxisPrev(m_pageAction);

			// Fires only on the frame the axis leaves exactly 0, so a held stick pages once. A
			// positive value pages right and a negative value pages left.
			if (prevNavigation == 0.0f && navigation != 0.0f) {
				if (navigation > 0.0f) {
					optionsPopup.PageRight();
				}
				else if (navigation < 0.0f) {
					optionsPopup.PageLeft();
				}
			}

			float subnavigation = player.Input.GetAxis(m_subpageAction);
			float prevSubnavigation = player.Input.GetAxisPrev(m_subpageAction);

			// Sub-paging is ignored while the remapper's object is inactive in the hierarchy.
			if (prevSubnavigation == 0.0f && subnavigation != 0.0f && optionsPopup.InputRemapper.gameObject.activeInHierarchy) {
				if (subnavigation > 0.0f) {
					optionsPopup.InputRemapper.PageRight();
				}
				else if (subnavigation < 0.0f) {
					optionsPopup.InputRemapper.PageLeft();
				}
			}
		}
	}
}
