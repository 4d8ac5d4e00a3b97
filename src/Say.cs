/*
 * Action that shows a localized speech popup over the target entity, choosing a left, right or
 * centered prefab from m_justify. All its work happens in OnStart.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Say : Action
	{
		public enum SayJustify
		{
			Left,
			Right,
			Center
		}
	
		#region Unity Inspector
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private LocID m_locID;

		[SerializeField]
		private SharedFloat m_duration = null;

		[SerializeField]
		private SayJustify m_justify = SayJustify.Center;
		#endregion

		/// <summary>
		/// Static initializers load these prefabs once, when the class is first used, and every Say
		/// task shares them.
		/// </summary>
		private static readonly Popup kPopupLeft = Resources.Load<Popup>("UI/Popups/Dialog/SpeechPopupLeft");
		private static readonly Popup kPopupRight = Resources.Load<Popup>("UI/Popups/Dialog/SpeechPopupRight");
		private static readonly Popup kPopupCenter = Resources.Load<Popup>("UI/Popups/Dialog/SpeechPopup");

		public override void OnStart()
		{
			base.OnStart();

			// Does nothing if the target already has a TalkPopupBase popup, so a new line is not
			// stacked on an open one.
			if(Game.Instance.PopupManager.PopupCount(m_target.Value, typeof(TalkPopupBase)) > 0)
				return;

			InteractableExt interactable = m_target.Value.GetExtension<InteractableExt>();
			if(interactable != null)
			{
				// The urgent flag on the target's interactable is cleared before the speech is
				// shown.
				interactable.Urgent = false;
			}

			Popup popup = null;
			switch(m_justify)
			{
			case SayJustify.Left:
				popup = kPopupLeft;
				break;

			case SayJustify.Right:
				popup = kPopupRight;
				break;

			case SayJustify.Center:
				popup = kPopupCenter;
				break;
			}
			
			if(popup != null)
			{
				Popup created = Game.Instance.PopupManager.CreatePopup(popup, m_locID, m_target.Value, m_target.Value.Position, m_target.Value);
				if(created != null)
					created.Duration = m_duration.Value > 0.0f ? m_duration.Value : created.Duration;
			}
		}
	}
}
