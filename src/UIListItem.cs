using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Landetor
{
	/// <summary>
	/// A list row bound to one data object (an entity, item, achievement or stat). It is a
	/// UIButton, and it is what a UITooltipable on the same object shows: Data, Level and Sticky.
	/// A right click reports through OnRightClicked.
	/// </summary>
	public class UIListItem : UIButton, ITooltipable
	{
		[SerializeField]
		private UnityEvent<UIButton> m_onRightClicked = new UnityEvent<UIButton>();

		public DataObject Data { get; private set; }

		/// <summary>
		/// Rows show their data, never a bare string.
		/// </summary>
		public LocID LocID { get { return Localizer.InvalidLocID; } }

		public int Level { get; protected set; }

		public bool Sticky { get; protected set; }

		public UnityEvent<UIButton> OnRightClicked { get { return m_onRightClicked ?? (m_onRightClicked = new UnityEvent<UIButton>()); } }

		public virtual void Initialize(DataObject data)
		{
			Data = data;
		}

		public virtual void Shutdown()
		{
			Data = null;
			Level = 0;
			Sticky = false;
		}

		protected virtual void Update()
		{
		}

		public override void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Right)
			{
				if (IsActive() && IsInteractable())
				{
					OnRightClicked.Invoke(this);
				}
				return;
			}

			base.OnPointerClick(eventData);
		}
	}
}
