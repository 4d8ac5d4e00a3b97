using System;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Base of every popup. PopupManager.CreatePopup clones the prefab, places it, calls Initialize
	/// and then hands the popup's own InputContext, when it has one, to the owner's player. Close
	/// records why the popup closed (Hint), tells the Closed listeners, gives the input back, runs
	/// Shutdown and leaves the object to PopupManager, which destroys it once the close time has
	/// passed so that closing tweens can play.
	/// </summary>
	public class Popup : MonoBehaviour
	{
		/// <summary>
		/// What a ShowPopup task opens: the prefab, the shared variable whose value becomes the
		/// popup's data, and the id ClosePopup finds it by.
		/// </summary>
		[Serializable]
		public class PopupData
		{
			public Popup prefab;

			public SharedVariable data;

			public string id;
		}

		public delegate void EventHandler(UIEvent uiEvent);

		/// <summary>
		/// Hints for the two standard answers. PopupContext closes with "cancel" on the cancel
		/// action.
		/// </summary>
		public static readonly string ConfirmHint = "confirm";
		public static readonly string CancelHint = "cancel";

		/// <summary>
		/// Seconds of real time after which the popup closes itself; 0 keeps it open.
		/// </summary>
		[SerializeField]
		private float m_duration = 0f;

		/// <summary>
		/// Seconds of real time between Close and the object going away.
		/// </summary>
		[SerializeField]
		private float m_closeTime = 0.25f;

		protected Entity mOwner;
		protected object mData;
		protected int mPlayerID;
		protected Entity mFollowing;

		private bool mHasFollow;
		private Vector3 mFollowOffset;
		private bool mConstrained;
		private bool mHidden;
		private float mHiddenAlpha = 1f;
		private float mAge;
		private InputContext mInputContext;
		private PopupManager mManager;
		private EventHandler[] mEvents = new EventHandler[(int)UIEvent.EventType.Count];

		private RectTransform mRectTransform;
		private Animator mAnimator;
		private CanvasGroup mCanvasGroup;

		public RectTransform RectTransform { get { return mRectTransform ?? (mRectTransform = GetComponent<RectTransform>()); } }
		public Animator Animator { get { return mAnimator ?? (mAnimator = GetComponent<Animator>()); } }
		public CanvasGroup CanvasGroup { get { return mCanvasGroup ?? (mCanvasGroup = GetComponent<CanvasGroup>()); } }

		public object Data { get { return mData; } }

		/// <summary>
		/// Why the popup closed, or the answer chosen. Setting a hint on an open popup closes it on
		/// its next Update.
		/// </summary>
		public string Hint { get; set; }

		public string ID { get; set; }

		public float Duration { get { return m_duration; } set { m_duration = value; } }

		/// <summary>
		/// False while closing, hidden or while its CanvasGroup takes no input (Deactivate, or a
		/// subclass busy with something).
		/// </summary>
		public bool Interactable
		{
			get { return !IsClosing && !mHidden && (CanvasGroup == null || CanvasGroup.interactable); }
		}

		internal bool IsClosing { get; private set; }
		internal float CloseTimer { get; set; }
		internal Entity Owner { get { return mOwner; } }
		internal Entity Following { get { return mHasFollow ? mFollowing : null; } }

		/// <summary>
		/// Called by PopupManager right after the clone is made: the position comes first because
		/// several popups read their anchored position in Initialize.
		/// </summary>
		internal void Open(PopupManager manager, object data, Entity owner, Vector3 position, Entity follow)
		{
			mManager = manager;
			mHasFollow = follow != null;
			mFollowing = follow;
			mFollowOffset = mHasFollow ? position - follow.transform.position : Vector3.zero;
			MoveTo(position);

			Initialize(data, owner);

			// Initialize may already have closed the popup.
			if (!IsClosing)
			{
				TakeInput();
			}
		}

		public virtual void Initialize(object data, Entity owner)
		{
			mData = data;
			mOwner = owner;
			mPlayerID = GetPlayerID(owner);
			mAge = 0f;
		}

		public virtual void Shutdown()
		{
		}

		/// <summary>
		/// Runs once; later calls do nothing. An empty hint keeps a hint set earlier, so a
		/// confirmation answered with Confirm still reads "confirm" after Close("").
		/// </summary>
		public virtual void Close(string hint = "")
		{
			if (IsClosing)
			{
				return;
			}

			if (!string.IsNullOrEmpty(hint))
			{
				Hint = hint;
			}
			IsClosing = true;
			CloseTimer = m_closeTime;

			ReleaseInput();
			FireEvent(new UIEvent.Closed(this));
			Shutdown();

			if (mManager != null)
			{
				mManager.OnPopupClosed(this);
			}
			else
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// The popup's input context is on top for its player: the popup takes mouse input again.
		/// </summary>
		public virtual void Activate()
		{
			if (CanvasGroup != null && !IsClosing)
			{
				CanvasGroup.interactable = true;
			}
		}

		/// <summary>
		/// Another context went on top: the popup stops taking mouse input until Activate.
		/// </summary>
		public void Deactivate()
		{
			if (CanvasGroup != null)
			{
				CanvasGroup.interactable = false;
			}
		}

		public void RegisterEvent(UIEvent.EventType type, EventHandler handler)
		{
			int index = (int)type;
			if (index >= 0 && index < mEvents.Length)
			{
				mEvents[index] += handler;
			}
		}

		protected virtual void Update()
		{
			if (IsClosing)
			{
				return;
			}

			if (!string.IsNullOrEmpty(Hint))
			{
				Close(Hint);
				return;
			}

			// Real time, so popups over a paused simulation (time scale 0) still time out.
			if (m_duration > 0f)
			{
				mAge += Time.unscaledDeltaTime;
				if (mAge >= m_duration)
				{
					Close();
				}
			}
		}

		/// <summary>
		/// Keeps a following popup at its offset from the followed entity; the popup closes once
		/// that entity is destroyed or switched off.
		/// </summary>
		protected virtual void LateUpdate()
		{
			if (IsClosing || !mHasFollow)
			{
				return;
			}

			if (mFollowing == null || !mFollowing.gameObject.activeInHierarchy)
			{
				Close();
				return;
			}

			MoveTo(mFollowing.transform.position + mFollowOffset);
		}

		/// <summary>
		/// Keeps the popup's rect inside its parent's rect from now on, also while it follows.
		/// </summary>
		protected void ConstrainToScreen()
		{
			mConstrained = true;
			Constrain();
		}

		/// <summary>
		/// The popup layer faces the camera, so a world point is dropped onto the layer's plane
		/// (local z = 0): under the orthographic camera that keeps its place on screen, and a point
		/// already on the layer (a button's position) stays where it is.
		/// </summary>
		internal void MoveTo(Vector3 position)
		{
			transform.position = position;
			if (transform.parent is RectTransform)
			{
				Vector3 local = transform.localPosition;
				local.z = 0f;
				transform.localPosition = local;
			}

			if (mConstrained)
			{
				Constrain();
			}
		}

		/// <summary>
		/// Hidden popups keep running (timers, coroutines) but are invisible and take no input.
		/// </summary>
		internal void SetHidden(bool hidden)
		{
			if (mHidden == hidden)
			{
				return;
			}
			mHidden = hidden;

			if (CanvasGroup == null)
			{
				mCanvasGroup = gameObject.AddComponent<CanvasGroup>();
			}

			if (hidden)
			{
				mHiddenAlpha = CanvasGroup.alpha;
				CanvasGroup.alpha = 0f;
			}
			else
			{
				CanvasGroup.alpha = mHiddenAlpha;
			}
			CanvasGroup.blocksRaycasts = !hidden;
		}

		private void Constrain()
		{
			RectTransform area = transform.parent as RectTransform;
			if (area == null || RectTransform == null)
			{
				return;
			}

			Rect bounds = area.rect;
			Rect rect = RectTransform.rect;
			Vector3 scale = RectTransform.localScale;
			Vector3 local = RectTransform.localPosition;
			local.x = ClampAxis(local.x, bounds.min.x - rect.min.x * scale.x, bounds.max.x - rect.max.x * scale.x);
			local.y = ClampAxis(local.y, bounds.min.y - rect.min.y * scale.y, bounds.max.y - rect.max.y * scale.y);
			RectTransform.localPosition = local;
		}

		/// <summary>
		/// A popup larger than the area on an axis is centred on it instead.
		/// </summary>
		private static float ClampAxis(float value, float min, float max)
		{
			return min > max ? (min + max) * 0.5f : Mathf.Clamp(value, min, max);
		}

		private void TakeInput()
		{
			mInputContext = GetComponent<InputContext>();
			if (mInputContext != null && !Game.Instance.InputSystem.AddContext(mPlayerID, mInputContext))
			{
				// A modal context on top refused it; the popup shows without input.
				mInputContext = null;
			}
		}

		private void ReleaseInput()
		{
			if (mInputContext != null)
			{
				InputContext context = mInputContext;
				mInputContext = null;
				Game.Instance.InputSystem.RemoveContext(mPlayerID, context);
			}
		}

		private void FireEvent(UIEvent uiEvent)
		{
			EventHandler handler = mEvents[(int)uiEvent.Type];
			if (handler != null)
			{
				handler(uiEvent);
			}
		}

		/// <summary>
		/// The owner's player; a popup with no player owner (Entity.kNone, a non-player entity)
		/// belongs to the first player.
		/// </summary>
		private static int GetPlayerID(Entity owner)
		{
			if (owner != null && owner.PlayerID >= 0)
			{
				return owner.PlayerID;
			}

			Simulation simulation = Game.Instance != null ? Game.Instance.Simulation : null;
			if (simulation != null && simulation.PlayerCount > 0)
			{
				return simulation.GetPlayerByIndex(0).ID;
			}
			return 0;
		}
	}
}
