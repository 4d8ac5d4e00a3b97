using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landetor
{
	/// <summary>
	/// The game's button. Mouse input (through the EventSystem) and the controller contexts
	/// (DoPointerDown, DoPointerUp and DoClick on the selected button) take the same path: a click
	/// counts only when the release follows a press this button took, so a press that opened a
	/// popup does not click the popup's button on release. Selected is a toggle or tab state: a
	/// toggle button flips it on each click, and a button inside a UIButtonGroup becomes the
	/// group's one selected button when clicked.
	/// </summary>
	public class UIButton : Selectable, IPointerClickHandler
	{
		[SerializeField]
		private string m_userData;

		[SerializeField]
		private bool m_toggle;

		[SerializeField]
		private bool m_selected;

		/// <summary>
		/// Shown while Selected, if set.
		/// </summary>
		[SerializeField]
		private GameObject m_selectedIndicator;

		[SerializeField]
		private UnityEvent<UIButton> m_onClicked = new UnityEvent<UIButton>();

		[SerializeField]
		private UnityEvent<UIButton> m_onFocused = new UnityEvent<UIButton>();

		[SerializeField]
		private UnityEvent<UIButton> m_onMouseOver = new UnityEvent<UIButton>();

		[SerializeField]
		private UnityEvent<UIButton, bool> m_onSelectedChanged = new UnityEvent<UIButton, bool>();

		private bool mPressed;
		private bool mClickReady;
		private Animator mAnimator;

		public string UserData { get { return m_userData; } set { m_userData = value; } }

		/// <summary>
		/// Every assignment tells OnSelectedChanged and the button's group, even when the value
		/// does not change, so selecting the current tab again refreshes what it shows.
		/// </summary>
		public bool Selected
		{
			get { return m_selected; }
			set
			{
				m_selected = value;
				ShowSelected();
				OnSelectedChanged.Invoke(this, value);

				UIButtonGroup group = Group;
				if (group != null)
				{
					group.OnButtonSelectedChanged(this, value);
				}
			}
		}

		public UnityEvent<UIButton> OnClicked { get { return m_onClicked ?? (m_onClicked = new UnityEvent<UIButton>()); } }
		public UnityEvent<UIButton> OnFocused { get { return m_onFocused ?? (m_onFocused = new UnityEvent<UIButton>()); } }
		public UnityEvent<UIButton> OnMouseOver { get { return m_onMouseOver ?? (m_onMouseOver = new UnityEvent<UIButton>()); } }
		public UnityEvent<UIButton, bool> OnSelectedChanged { get { return m_onSelectedChanged ?? (m_onSelectedChanged = new UnityEvent<UIButton, bool>()); } }

		public Animator Animator { get { return mAnimator ?? (mAnimator = GetComponent<Animator>()); } }

		private UIButtonGroup Group { get { return UIButtonGroup.Of(transform); } }

		/// <summary>
		/// The press half of a click; ignored while the button is off or not interactable.
		/// </summary>
		public void DoPointerDown()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}

			mPressed = true;
			DoStateTransition(SelectionState.Pressed, false);
		}

		/// <summary>
		/// The release half: true when it ends a press this button took and the button can still
		/// be used, which is when the caller goes on to DoClick.
		/// </summary>
		public bool DoPointerUp()
		{
			bool pressed = mPressed;
			mPressed = false;

			if (!IsActive())
			{
				return false;
			}

			DoStateTransition(currentSelectionState, false);
			return pressed && IsInteractable();
		}

		public virtual void DoClick()
		{
			if (m_toggle)
			{
				Selected = !Selected;
			}
			else if (Group != null)
			{
				Selected = true;
			}

			OnClicked.Invoke(this);
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);

			if (eventData.button == PointerEventData.InputButton.Left)
			{
				DoPointerDown();
			}
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);

			if (eventData.button == PointerEventData.InputButton.Left)
			{
				mClickReady = DoPointerUp();
			}
		}

		/// <summary>
		/// Comes after OnPointerUp when the pointer is released over this button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && mClickReady)
			{
				mClickReady = false;
				DoClick();
			}
		}

		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
			OnMouseOver.Invoke(this);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			OnFocused.Invoke(this);
		}

		protected override void Awake()
		{
			base.Awake();
			ShowSelected();
		}

		protected override void OnDisable()
		{
			mPressed = false;
			mClickReady = false;
			base.OnDisable();
		}

		private void ShowSelected()
		{
			if (m_selectedIndicator != null)
			{
				m_selectedIndicator.SetActive(m_selected);
			}
		}
	}
}
