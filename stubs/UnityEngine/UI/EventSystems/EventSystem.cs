// Stand-in for UnityEngine.EventSystems' EventSystem: tracks the current EventSystem and the selected UI object; no pointer input reaches it, so nothing is under the pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// The first enabled EventSystem is <see cref="current"/>. Selecting an object sends OnDeselect
	/// to the handlers on the old selection and OnSelect to those on the new one.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		[SerializeField] private GameObject m_FirstSelected;
		[SerializeField] private bool m_sendNavigationEvents = true;
		[SerializeField] private int m_DragThreshold = 10;

		private GameObject m_CurrentSelected;
		private bool m_SelectionGuard;
		private BaseEventData m_DummyData;

		public static EventSystem current
		{
			get
			{
				// Systems destroyed without being disabled first are dropped here.
				s_EventSystems.RemoveAll(es => es == null);
				return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
			}
			set
			{
				int index = s_EventSystems.IndexOf(value);
				if (index >= 0)
				{
					s_EventSystems.RemoveAt(index);
					s_EventSystems.Insert(0, value);
				}
			}
		}

		public bool sendNavigationEvents
		{
			get { return m_sendNavigationEvents; }
			set { m_sendNavigationEvents = value; }
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public GameObject firstSelectedGameObject
		{
			get { return m_FirstSelected; }
			set { m_FirstSelected = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		/// <summary>True while a selection change is running its OnDeselect/OnSelect calls.</summary>
		public bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		private BaseEventData baseEventDataCache
		{
			get { return m_DummyData ?? (m_DummyData = new BaseEventData(this)); }
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}

			m_SelectionGuard = true;
			try
			{
				if (selected == m_CurrentSelected)
					return;

				EventDispatch.Execute<IDeselectHandler>(m_CurrentSelected, pointer, (handler, data) => handler.OnDeselect(data));
				m_CurrentSelected = selected;
				EventDispatch.Execute<ISelectHandler>(m_CurrentSelected, pointer, (handler, data) => handler.OnSelect(data));
			}
			finally
			{
				m_SelectionGuard = false;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, baseEventDataCache);
		}

		/// <summary>No pointer is tracked, so the pointer is never over a UI object.</summary>
		public bool IsPointerOverGameObject()
		{
			return false;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}

		/// <summary>Nothing is drawn, so a raycast through the UI hits nothing.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_EventSystems.Contains(this))
				s_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			s_EventSystems.Remove(this);
			base.OnDisable();
		}

		protected override void Start()
		{
			base.Start();
			// The first selected object is taken up when the system starts, unless code selected
			// something already.
			if (m_FirstSelected != null && m_CurrentSelected == null)
				SetSelectedGameObject(m_FirstSelected);
		}
	}
}
