using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Ring of the items the player has discovered but not unlocked yet, a page at a time, each
	/// grayed out while its unlock cost is out of reach. Unlock pays for the selected item and
	/// unlocks it for good. An explanation panel shows on open until HideExplanation.
	/// </summary>
	public class UnlockPopup : Popup
	{
		[SerializeField]
		private RadialLayoutGroup m_container;

		[SerializeField]
		private UnlockListItem m_listItemTemplate;

		/// <summary>
		/// Which discovered items are offered; an item is kept if it shares a flag with this.
		/// </summary>
		[SerializeField]
		private ItemData.ItemHint m_hint;

		[SerializeField]
		private LocalizedText m_nameText;

		[SerializeField]
		private LocalizedText m_costText;

		[SerializeField]
		private LocalizedText m_descriptionText;

		[SerializeField]
		private GameObject m_explanation;

		[SerializeField]
		private GameObject m_reminder;

		[Header("Paging")]
		[SerializeField]
		private int m_pageSize = 5;

		[SerializeField]
		private UIButtonGroup m_pageIndicatorContainer;

		[SerializeField]
		private GameObject m_pageIndicatorTemplate;

		[SerializeField]
		[EventRef]
		private string m_pageAudio;

		[SerializeField]
		[EventRef]
		private string m_spinCWAudio;

		[SerializeField]
		[EventRef]
		private string m_spinCCWAudio;

		private List<ItemData> mItems = new List<ItemData>();

		private int mPageIndex;

		/// <summary>
		/// Rounds up: 11 items at 5 per page gives 3 pages.
		/// </summary>
		private int PageCount => (mItems.Count + m_pageSize - 1) / m_pageSize;

		/// <summary>
		/// True once the opening tween is done; the context ignores input until then.
		/// </summary>
		public bool Ready
		{
			get;
			private set;
		}

		public override void Initialize(object data, Entity owner)
		{
			base.Initialize(data, owner);

			m_listItemTemplate.gameObject.SetActive(false);

			// Spins in and grows the radius from 0 to its set value; the tween reads the radius
			// before it is zeroed below.
			m_container.transform.DORotate(Vector3.forward * 360f, 0.25f, RotateMode.LocalAxisAdd);
			DOTween.To(() => m_container.Radius, x => m_container.Radius = x, m_container.Radius, 0.25f).OnComplete(() => Ready = true);
			m_container.Radius = 0f;

			GameData.Instance.GetDiscoveredItems(mItems, m_hint);
			// The discovered list may hold an item twice, and default-discovered items even when
			// unlocked.
			List<ItemData> unique = new List<ItemData>();
			foreach (ItemData item in mItems)
			{
				if (!item.IsUnlocked && !unique.Contains(item))
				{
					unique.Add(item);
				}
			}
			mItems = unique;

			if (m_explanation != null)
			{
				m_explanation.SetActive(true);
			}

			// The template counts as the first page marker.
			for (int i = 1; i < PageCount; i++)
			{
				Instantiate(m_pageIndicatorTemplate, m_pageIndicatorContainer.transform);
			}
			PopulateData();

			RegisterEvent(UIEvent.EventType.Closed, OnClosed);
		}

		protected override void Update()
		{
			base.Update();

			// Once a hint is set the details stop changing, so the panel holds while closing.
			UnlockListItem item = SelectedItem;
			if (item == null || !string.IsNullOrEmpty(Hint))
			{
				return;
			}

			m_nameText.LocID = item.Unlockable.DisplayName;
			m_costText.Text = ResourceManager.ToString(item.Unlockable.GetCosts(CostExt.CostType.Unlock), 1f, ResourceManager.kEmpty, ResourceManager.kEmpty);
			m_descriptionText.LocID = item.Unlockable.Description;
		}

		public void PageRight()
		{
			if (mItems.Count > 0)
			{
				RuntimeManager.PlayOneShot(m_pageAudio);
				// Paging wraps both ways.
				mPageIndex = mPageIndex >= PageCount - 1 ? 0 : mPageIndex + 1;
				m_container.ClearSpin();
				PopulateData();
			}
		}

		public void PageLeft()
		{
			if (mItems.Count > 0)
			{
				RuntimeManager.PlayOneShot(m_pageAudio);
				mPageIndex = mPageIndex <= 0 ? PageCount - 1 : mPageIndex - 1;
				m_container.ClearSpin();
				PopulateData();
			}
		}

		public void SpinCW()
		{
			// Spins are ignored while the ring still turns.
			if (mItems.Count > 0 && !DOTween.IsTweening(m_container.transform))
			{
				RuntimeManager.PlayOneShot(m_spinCWAudio);
				m_container.SpinCW();
			}
		}

		public void SpinCCW()
		{
			if (mItems.Count > 0 && !DOTween.IsTweening(m_container.transform))
			{
				RuntimeManager.PlayOneShot(m_spinCCWAudio);
				m_container.SpinCCW();
			}
		}

		public void HideExplanation()
		{
			if (m_explanation != null)
			{
				m_explanation.SetActive(false);
			}
		}

		/// <summary>
		/// Pays the selected item's unlock cost and unlocks it; the item then leaves the ring.
		/// Nothing happens when the player can't pay. With nothing left to unlock the popup closes
		/// with the confirm hint.
		/// </summary>
		public void Unlock()
		{
			UnlockListItem item = SelectedItem;
			SimulationPlayer player = Game.Instance.Simulation.GetPlayerByID(mPlayerID);
			if (item == null || player == null || player.Avatar == null)
			{
				return;
			}

			if (CostExt.Debit(player.Avatar, mOwner, item.Unlockable.GetCosts(CostExt.CostType.Unlock), false, 1f, ResourceManager.kEmpty))
			{
				GameData.Instance.Unlock(item.Unlockable);
				mItems.Remove(item.Unlockable);
				if (mItems.Count == 0)
				{
					Close(ConfirmHint);
					return;
				}

				mPageIndex = Mathf.Min(mPageIndex, PageCount - 1);
				m_container.ClearSpin();
				PopulateData();
			}
		}

		private UnlockListItem SelectedItem
		{
			get { return m_container.SelectedItem != null ? m_container.SelectedItem.GetComponent<UnlockListItem>() : null; }
		}

		private void PopulateData()
		{
			m_container.transform.ClearChildrenImmediate();

			bool empty = mItems.Count == 0;
			if (m_reminder != null)
			{
				m_reminder.SetActive(empty);
			}

			int start = mPageIndex * m_pageSize;
			for (int i = start; i < start + m_pageSize && i < mItems.Count; i++)
			{
				UnlockListItem item = Instantiate(m_listItemTemplate, m_container.transform);
				item.Initialize(mItems[i], mPlayerID);
			}
			m_container.Layout();

			m_pageIndicatorContainer.gameObject.SetActive(PageCount > 1);
			m_pageIndicatorContainer.Select(mPageIndex);
		}

		private void OnClosed(UIEvent uiEvent)
		{
			// Undoes the opening spin while the radius shrinks to 0.
			m_container.transform.DORotate(Vector3.forward * -360f, 0.25f, RotateMode.LocalAxisAdd).SetRelative();
			DOTween.To(() => m_container.Radius, x => m_container.Radius = x, 0f, 0.25f);

			foreach (UnlockListItem item in m_container.GetComponentsInChildren<UnlockListItem>())
			{
				item.Shutdown();
			}
		}
	}
}
