using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	/// <summary>
	/// Makes popups and keeps the open ones, so they can be found by id, counted or closed by the
	/// entity they belong to (their owner or the entity they follow), and hidden by type. Closed
	/// popups stay until their close time has passed and are then destroyed.
	/// </summary>
	public class PopupManager : MonoBehaviour
	{
		/// <summary>
		/// The layer popups are made under, a RectTransform on the popup canvas; this object when
		/// unset.
		/// </summary>
		[SerializeField]
		private RectTransform m_container;

		/// <summary>
		/// Lets the popup canvas take mouse input; EnableMouse switches it.
		/// </summary>
		[SerializeField]
		private GraphicRaycaster m_raycaster;

		private readonly List<Popup> mPopups = new List<Popup>();
		private readonly List<Popup> mClosing = new List<Popup>();
		private readonly List<Type> mHiddenTypes = new List<Type>();
		private CanvasGroup mCanvasGroup;

		private Transform Container { get { return m_container != null ? m_container : transform; } }

		/// <summary>
		/// Clones the prefab under the popup layer at position (a world point, or a point on the
		/// layer) and initializes it with data for owner, which may be Entity.kNone. With follow
		/// set the popup keeps its offset from that entity and closes when it goes away.
		/// </summary>
		public Popup CreatePopup(Popup prefab, object data, Entity owner, Vector3 position, Entity follow = null)
		{
			if (prefab == null)
			{
				Debug.LogError("PopupManager.CreatePopup called without a prefab");
				return null;
			}

			Popup popup = Instantiate(prefab, Container, false);
			mPopups.Add(popup);

			foreach (Type type in mHiddenTypes)
			{
				if (type.IsInstanceOfType(popup))
				{
					popup.SetHidden(true);
					break;
				}
			}

			popup.Open(this, data, owner, position, follow);
			return popup;
		}

		/// <summary>
		/// The newest open popup with that id, or null.
		/// </summary>
		public Popup GetPopup(string id)
		{
			for (int i = mPopups.Count - 1; i >= 0; --i)
			{
				Popup popup = mPopups[i];
				if (popup != null && popup.ID == id)
				{
					return popup;
				}
			}
			return null;
		}

		/// <summary>
		/// Open popups of popupType (subclasses included) that belong to owner.
		/// </summary>
		public int PopupCount(Entity owner, Type popupType)
		{
			int count = 0;
			foreach (Popup popup in mPopups)
			{
				if (popup != null && BelongsTo(popup, owner) && popupType.IsInstanceOfType(popup))
				{
					++count;
				}
			}
			return count;
		}

		public void HidePopups<T>() where T : Popup
		{
			if (!mHiddenTypes.Contains(typeof(T)))
			{
				mHiddenTypes.Add(typeof(T));
			}
			SetHidden<T>(true);
		}

		public void ShowPopups<T>() where T : Popup
		{
			mHiddenTypes.Remove(typeof(T));
			SetHidden<T>(false);
		}

		/// <summary>
		/// Hides the whole popup layer; open popups keep running.
		/// </summary>
		public void Hide()
		{
			LayerGroup.alpha = 0f;
		}

		public void Show()
		{
			LayerGroup.alpha = 1f;
		}

		public void EnableMouse(bool enabled)
		{
			if (m_raycaster != null)
			{
				m_raycaster.enabled = enabled;
			}
		}

		/// <summary>
		/// Closes every open popup, newest first, so each one hands input back to the one below.
		/// </summary>
		public void CloseAllPopups()
		{
			foreach (Popup popup in OpenPopups())
			{
				popup.Close();
			}
		}

		public void CloseAllPopups(Entity owner)
		{
			foreach (Popup popup in OpenPopups())
			{
				if (BelongsTo(popup, owner))
				{
					popup.Close();
				}
			}
		}

		/// <summary>
		/// Closes every popup and destroys them at once, without waiting for close times.
		/// </summary>
		public void CloseAllPopupsNow()
		{
			CloseAllPopups();

			foreach (Popup popup in mClosing)
			{
				if (popup != null)
				{
					Destroy(popup.gameObject);
				}
			}
			mClosing.Clear();
		}

		public void Shutdown()
		{
			CloseAllPopupsNow();
			mHiddenTypes.Clear();
		}

		internal void OnPopupClosed(Popup popup)
		{
			mPopups.Remove(popup);
			mClosing.Add(popup);
		}

		private void Update()
		{
			// Popups destroyed by something else are dropped.
			mPopups.RemoveAll(element => element == null);

			for (int i = mClosing.Count - 1; i >= 0; --i)
			{
				Popup popup = mClosing[i];
				if (popup == null)
				{
					mClosing.RemoveAt(i);
					continue;
				}

				popup.CloseTimer -= Time.unscaledDeltaTime;
				if (popup.CloseTimer <= 0f)
				{
					Destroy(popup.gameObject);
					mClosing.RemoveAt(i);
				}
			}
		}

		private CanvasGroup LayerGroup
		{
			get
			{
				if (mCanvasGroup == null)
				{
					mCanvasGroup = Container.GetComponent<CanvasGroup>();
					if (mCanvasGroup == null)
					{
						mCanvasGroup = Container.gameObject.AddComponent<CanvasGroup>();
					}
				}
				return mCanvasGroup;
			}
		}

		private void SetHidden<T>(bool hidden) where T : Popup
		{
			foreach (Popup popup in mPopups)
			{
				if (popup is T)
				{
					popup.SetHidden(hidden);
				}
			}
		}

		/// <summary>
		/// A copy of the open popups, newest first, safe to close from.
		/// </summary>
		private List<Popup> OpenPopups()
		{
			List<Popup> popups = new List<Popup>(mPopups.Count);
			for (int i = mPopups.Count - 1; i >= 0; --i)
			{
				if (mPopups[i] != null)
				{
					popups.Add(mPopups[i]);
				}
			}
			return popups;
		}

		/// <summary>
		/// A popup belongs to the entity that owns it and to the entity it follows: a talk popup
		/// is owned by the avatar but follows the speaker.
		/// </summary>
		private static bool BelongsTo(Popup popup, Entity entity)
		{
			return entity != null && (popup.Owner == entity || popup.Following == entity);
		}
	}
}
