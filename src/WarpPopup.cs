using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Ring of warp destinations, one per map; maps not discovered yet show gray and can't be
	/// chosen. Warp closes the popup with the chosen map's upgrade key as its hint, which a
	/// ShowPopup task stores for the tree (a Warp task takes it as the encounter tag).
	/// </summary>
	public class WarpPopup : Popup
	{
		[SerializeField]
		private RadialLayoutGroup m_container;

		[SerializeField]
		private WarpListItem m_itemTemplate;

		[SerializeField]
		private List<UpgradeData> m_maps = new List<UpgradeData>();

		[SerializeField]
		private LocalizedText m_nameText;

		[SerializeField]
		private LocalizedText m_descriptionText;

		[SerializeField]
		[EventRef]
		private string m_spinCWAudio;

		[SerializeField]
		[EventRef]
		private string m_spinCCWAudio;

		[SerializeField]
		[EventRef]
		private string m_lockedAudio;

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

			m_itemTemplate.gameObject.SetActive(false);

			// Spins in and grows the radius from 0 to its set value; the tween reads the radius
			// before it is zeroed below.
			m_container.transform.DORotate(Vector3.forward * 360f, 0.25f, RotateMode.LocalAxisAdd);
			DOTween.To(() => m_container.Radius, x => m_container.Radius = x, m_container.Radius, 0.25f).OnComplete(() => Ready = true);
			m_container.Radius = 0f;

			m_container.transform.ClearChildrenImmediate();
			foreach (UpgradeData map in m_maps)
			{
				if (map != null)
				{
					WarpListItem item = Instantiate(m_itemTemplate, m_container.transform);
					item.gameObject.SetActive(true);
					item.Initialize(mPlayerID, map);
				}
			}
			m_container.Layout();

			RegisterEvent(UIEvent.EventType.Closed, OnClosed);
		}

		protected override void Update()
		{
			base.Update();

			WarpListItem item = SelectedItem;
			if (item == null || !string.IsNullOrEmpty(Hint))
			{
				return;
			}

			m_nameText.LocID = item.MapData.DisplayName;
			m_descriptionText.LocID = item.MapData.Description;
		}

		public void SpinCW()
		{
			// Spins are ignored while the ring still turns.
			if (m_container.transform.childCount > 0 && !DOTween.IsTweening(m_container.transform))
			{
				RuntimeManager.PlayOneShot(m_spinCWAudio);
				m_container.SpinCW();
			}
		}

		public void SpinCCW()
		{
			if (m_container.transform.childCount > 0 && !DOTween.IsTweening(m_container.transform))
			{
				RuntimeManager.PlayOneShot(m_spinCCWAudio);
				m_container.SpinCCW();
			}
		}

		/// <summary>
		/// Chooses the selected map when it is discovered.
		/// </summary>
		public void Warp()
		{
			WarpListItem item = SelectedItem;
			if (item == null)
			{
				return;
			}

			if (!item.MapData.IsDiscovered)
			{
				RuntimeManager.PlayOneShot(m_lockedAudio);
				return;
			}

			Close(item.MapData.Upgrade);
		}

		private WarpListItem SelectedItem
		{
			get { return m_container.SelectedItem != null ? m_container.SelectedItem.GetComponent<WarpListItem>() : null; }
		}

		private void OnClosed(UIEvent uiEvent)
		{
			// Undoes the opening spin while the radius shrinks to 0.
			m_container.transform.DORotate(Vector3.forward * -360f, 0.25f, RotateMode.LocalAxisAdd).SetRelative();
			DOTween.To(() => m_container.Radius, x => m_container.Radius = x, 0f, 0.25f);

			foreach (WarpListItem item in m_container.GetComponentsInChildren<WarpListItem>())
			{
				item.Shutdown();
			}
		}
	}
}
