/*
 * Shows a message given as a LocID or a plain string, and records the player's answer as the
 * confirm or cancel hint; data of any other type leaves the text unchanged.
 */
using UnityEngine;

namespace Landetor
{
	public class ConfirmationPopup : Popup
	{
		[SerializeField]
		private LocalizedText m_text;

		public override void Initialize(object data, Entity owner)
		{
			base.Initialize(data, owner);
			if (m_text != null)
			{
				if (data is LocID)
				{
					m_text.LocID = (data as LocID);
				}
				else if (data is string)
				{
					m_text.Text = (data as string);
				}
			}
		}

        public void Confirm()
        {
			Hint = Popup.ConfirmHint;
        }

        public void Cancel()
        {
			Hint = Popup.CancelHint;
		}
	}
}
