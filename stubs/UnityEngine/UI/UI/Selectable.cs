// Stand-in for UnityEngine.UI's Selectable: interactable state, selection, pointer states, state transitions and navigation between selectables.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Tracks pointer-inside, pointer-down and selection from the events it receives and shows the
	/// matching state through its transition (colour tint on the target graphic, sprite swap on the
	/// image, or an animator trigger). Navigation follows <see cref="navigation"/>: explicit
	/// targets, or a search for the nearest active selectable in the move direction.
	/// </summary>
	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1,
			SpriteSwap = 2,
			Animation = 3
		}

		protected enum SelectionState
		{
			Normal = 0,
			Highlighted = 1,
			Pressed = 2,
			Selected = 3,
			Disabled = 4
		}

		private static readonly List<Selectable> s_Selectables = new List<Selectable>();

		[SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] private Transition m_Transition = Transition.ColorTint;
		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private SpriteState m_SpriteState;
		[SerializeField] private AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		private bool isPointerInside;
		private bool isPointerDown;
		private bool hasSelection;

		/// <summary>
		/// Setting navigation here only stores it. Unity's setter also reruns the state transition
		/// when the value changes.
		/// </summary>
		public Navigation navigation
		{
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		/// <summary>
		/// This and the setters below rerun the transition on every assignment. Unity's skip it
		/// when the new value equals the old one.
		/// </summary>
		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; OnSetProperty(); }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; OnSetProperty(); }
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set { m_SpriteState = value; OnSetProperty(); }
		}

		public AnimationTriggers animationTriggers
		{
			get { return m_AnimationTriggers; }
			set { m_AnimationTriggers = value; OnSetProperty(); }
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; OnSetProperty(); }
		}

		/// <summary>
		/// A selectable made non-interactable while it is the current selection gives the
		/// selection up.
		/// </summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				EventSystem eventSystem = EventSystem.current;
				if (!m_Interactable && eventSystem != null && eventSystem.currentSelectedGameObject == gameObject)
					eventSystem.SetSelectedGameObject(null);
				OnSetProperty();
			}
		}

		/// <summary>The target graphic when it is an Image.</summary>
		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		public Animator animator
		{
			get { return GetComponent<Animator>(); }
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
					return SelectionState.Disabled;
				if (isPointerDown)
					return SelectionState.Pressed;
				if (hasSelection)
					return SelectionState.Selected;
				if (isPointerInside)
					return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		/// <summary>
		/// Only the serialized flag counts here. Unity's Selectable also returns false when a
		/// parent CanvasGroup disallows interaction.
		/// </summary>
		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}

		protected override void Awake()
		{
			base.Awake();
			if (m_TargetGraphic == null)
				m_TargetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_Selectables.Contains(this))
				s_Selectables.Add(this);
			EventSystem eventSystem = EventSystem.current;
			if (eventSystem != null && eventSystem.currentSelectedGameObject == gameObject)
				hasSelection = true;
			isPointerDown = false;
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			s_Selectables.Remove(this);
			InstantClearState();
			base.OnDisable();
		}

		/// <summary>
		/// This stub always fades over fadeDuration. Unity's version applies the state instantly
		/// when the editor is not in play mode.
		/// </summary>
		private void OnSetProperty()
		{
			DoStateTransition(currentSelectionState, false);
		}

		protected virtual void InstantClearState()
		{
			string triggerName = m_AnimationTriggers != null ? m_AnimationTriggers.normalTrigger : null;
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;

			switch (m_Transition)
			{
				case Transition.ColorTint:
					StartColorTween(Color.white, true);
					break;
				case Transition.SpriteSwap:
					DoSpriteSwap(null);
					break;
				case Transition.Animation:
					TriggerAnimation(triggerName);
					break;
			}
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (this == null || !gameObject.activeInHierarchy)
				return;

			Color tintColor;
			Sprite transitionSprite;
			string triggerName;
			AnimationTriggers triggers = m_AnimationTriggers ?? new AnimationTriggers();

			switch (state)
			{
				case SelectionState.Highlighted:
					tintColor = m_Colors.highlightedColor;
					transitionSprite = m_SpriteState.highlightedSprite;
					triggerName = triggers.highlightedTrigger;
					break;
				case SelectionState.Pressed:
					tintColor = m_Colors.pressedColor;
					transitionSprite = m_SpriteState.pressedSprite;
					triggerName = triggers.pressedTrigger;
					break;
				case SelectionState.Selected:
					tintColor = m_Colors.selectedColor;
					transitionSprite = m_SpriteState.selectedSprite;
					triggerName = triggers.selectedTrigger;
					break;
				case SelectionState.Disabled:
					tintColor = m_Colors.disabledColor;
					transitionSprite = m_SpriteState.disabledSprite;
					triggerName = triggers.disabledTrigger;
					break;
				default:
					tintColor = m_Colors.normalColor;
					transitionSprite = null;
					triggerName = triggers.normalTrigger;
					break;
			}

			switch (m_Transition)
			{
				case Transition.ColorTint:
					StartColorTween(tintColor * m_Colors.colorMultiplier, instant);
					break;
				case Transition.SpriteSwap:
					DoSpriteSwap(transitionSprite);
					break;
				case Transition.Animation:
					TriggerAnimation(triggerName);
					break;
			}
		}

		private void StartColorTween(Color targetColor, bool instant)
		{
			if (m_TargetGraphic == null)
				return;
			m_TargetGraphic.CrossFadeColor(targetColor, instant ? 0f : m_Colors.fadeDuration, true, true);
		}

		private void DoSpriteSwap(Sprite newSprite)
		{
			Image target = image;
			if (target == null)
				return;
			target.overrideSprite = newSprite;
		}

		private void TriggerAnimation(string triggerName)
		{
			// Unity's version also returns early when the animator has no bound playables. This
			// stub does not check for that before resetting and setting triggers.
			if (m_Transition != Transition.Animation || string.IsNullOrEmpty(triggerName))
				return;
			Animator target = animator;
			if (target == null || !target.isActiveAndEnabled)
				return;
			AnimationTriggers triggers = m_AnimationTriggers ?? new AnimationTriggers();
			target.ResetTrigger(triggers.normalTrigger);
			target.ResetTrigger(triggers.highlightedTrigger);
			target.ResetTrigger(triggers.pressedTrigger);
			target.ResetTrigger(triggers.selectedTrigger);
			target.ResetTrigger(triggers.disabledTrigger);
			target.SetTrigger(triggerName);
		}

		protected bool IsHighlighted()
		{
			if (!IsActive() || !IsInteractable())
				return false;
			return isPointerInside && !isPointerDown && !hasSelection;
		}

		protected bool IsPressed()
		{
			if (!IsActive() || !IsInteractable())
				return false;
			return isPointerDown;
		}

		private void EvaluateAndTransitionToSelectionState()
		{
			if (!IsActive() || !IsInteractable())
				return;
			DoStateTransition(currentSelectionState, false);
		}

		/// <summary>
		/// The active, interactable selectable that lies most nearly in the direction from this
		/// one's edge, weighing closeness over angle; null when none lies that way.
		/// </summary>
		public Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
			Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, new Vector2(localDir.x, localDir.y)));
			float maxScore = float.NegativeInfinity;
			Selectable bestPick = null;

			// Selectables destroyed without being disabled first are dropped here.
			s_Selectables.RemoveAll(selectable => selectable == null);
			foreach (Selectable selectable in s_Selectables)
			{
				if (selectable == this || selectable == null)
					continue;
				if (!selectable.IsInteractable() || selectable.navigation.mode == Navigation.Mode.None)
					continue;
				if (!selectable.isActiveAndEnabled)
					continue;

				RectTransform selectableRect = selectable.transform as RectTransform;
				Vector3 selectableCenter = selectableRect != null ? (Vector3)selectableRect.rect.center : Vector3.zero;
				Vector3 toSelectable = selectable.transform.TransformPoint(selectableCenter) - pos;

				float dot = Vector3.Dot(dir, toSelectable);
				if (dot <= 0f)
					continue;

				float score = dot / toSelectable.sqrMagnitude;
				if (score > maxScore)
				{
					maxScore = score;
					bestPick = selectable;
				}
			}
			return bestPick;
		}

		private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
		{
			if (rect == null)
				return Vector3.zero;
			if (dir != Vector2.zero)
				dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
			Rect area = rect.rect;
			Vector2 point = area.center + new Vector2(area.size.x * dir.x * 0.5f, area.size.y * dir.y * 0.5f);
			return new Vector3(point.x, point.y, 0f);
		}

		public virtual Selectable FindSelectableOnLeft()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return m_Navigation.selectOnLeft;
			if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
				return FindSelectable(transform.rotation * Vector3.left);
			return null;
		}

		public virtual Selectable FindSelectableOnRight()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return m_Navigation.selectOnRight;
			if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
				return FindSelectable(transform.rotation * Vector3.right);
			return null;
		}

		public virtual Selectable FindSelectableOnUp()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return m_Navigation.selectOnUp;
			if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
				return FindSelectable(transform.rotation * Vector3.up);
			return null;
		}

		public virtual Selectable FindSelectableOnDown()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return m_Navigation.selectOnDown;
			if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
				return FindSelectable(transform.rotation * Vector3.down);
			return null;
		}

		private void Navigate(AxisEventData eventData, Selectable target)
		{
			if (target != null && target.IsActive())
				eventData.selectedObject = target.gameObject;
		}

		public virtual void OnMove(AxisEventData eventData)
		{
			switch (eventData.moveDir)
			{
				case MoveDirection.Right:
					Navigate(eventData, FindSelectableOnRight());
					break;
				case MoveDirection.Up:
					Navigate(eventData, FindSelectableOnUp());
					break;
				case MoveDirection.Left:
					Navigate(eventData, FindSelectableOnLeft());
					break;
				case MoveDirection.Down:
					Navigate(eventData, FindSelectableOnDown());
					break;
			}
		}

		/// <summary>Makes this the selected object of the current EventSystem.</summary>
		public virtual void Select()
		{
			EventSystem eventSystem = EventSystem.current;
			if (eventSystem == null || eventSystem.alreadySelecting)
				return;
			eventSystem.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			// Pressing a selectable also selects it.
			EventSystem eventSystem = EventSystem.current;
			if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && eventSystem != null)
				eventSystem.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
			EvaluateAndTransitionToSelectionState();
		}
	}
}
