// Stand-in for UnityEngine.UI's Toggle: an on/off Selectable; a click or submit flips isOn and onValueChanged reports the change.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition
		{
			None = 0,
			Fade = 1
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		/// <summary>Shown (alpha 1) while on and hidden (alpha 0) while off.</summary>
		public Graphic graphic;
		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField] private bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		/// <summary>
		/// This stub has no toggle group: unlike Unity's Toggle, turning it on turns no other
		/// toggle off, and turning it off is never refused.
		/// </summary>
		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			PlayEffect(toggleTransition == ToggleTransition.None);
			if (sendCallback)
			{
				if (onValueChanged == null)
					onValueChanged = new ToggleEvent();
				onValueChanged.Invoke(m_IsOn);
			}
		}

		private void PlayEffect(bool instant)
		{
			if (graphic == null)
				return;
			graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			PlayEffect(true);
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}
	}
}
