/*
 * Runs the in-game heads-up display: it sets up the minimap and resource panel, listens for
 * simulation zone-load and auto-save events, and drives fades, letterboxing, vignette flashes and
 * popups. Initialize must run before Process, because it initializes the child panels and
 * registers the event handlers. Process runs each frame. It resizes the HUD camera to follow the
 * main camera and moves the enemy HP bar to suit the minimap mode. The auto-save handler only sets
 * mAutoSaved, and the zone-load-end handler reads and clears it, so the auto-save popup waits
 * until the next zone has finished loading.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UGUI = UnityEngine.UI;

namespace Landetor
{
	public class HUD : MonoBehaviour
	{
		[SerializeField] private Camera			m_hudCamera;

		[Header("Misc")]
		[SerializeField] private Animator		m_content;
		[SerializeField] private MiniMap		m_miniMap;
		[SerializeField] private CanvasGroup	m_screenFader;
		[SerializeField] private Image			m_vignette;
		[SerializeField] private ResourcePanel	m_resourcePanel;
		[SerializeField] private RectTransform	m_letterBox;
		[SerializeField] private UGUI.GraphicRaycaster m_raycaster;

		private CanvasGroup mCanvasGroup;
		private bool mAutoSaved;

		public Camera HudCamera { get { return m_hudCamera; } }
		public MiniMap MiniMap { get { return m_miniMap; } }
		public ResourcePanel ResourcePanel { get { return m_resourcePanel; } }
		/// <summary>
		/// Looked up with GetComponent on first access and cached in mCanvasGroup after that.
		/// </summary>
		public CanvasGroup CanvasGroup { get { return mCanvasGroup ?? (mCanvasGroup = GetComponent<CanvasGroup>()); } }

		public void Initialize()
		{
			m_miniMap.Initialize();
			m_resourcePanel.Initialize();

			Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadBegin, OnZoneLoadBegin);
			Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadEnd, OnZoneLoadEnd);
			Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.AutoSave, OnAutoSave);
			// The "-nohud" command-line switch deactivates the whole HUD object, but the
			// simulation event handlers above are already registered by then.
			if (Array.IndexOf(Environment.GetCommandLineArgs(), "-nohud") != -1)
			{
				gameObject.SetActive(false);
			}
		}

		public void Process()
		{
			m_resourcePanel.Process();

			// targetAspect comes out equal to the main camera's aspect. For example,
			// orthographicSize 5 and aspect 16/9 give height 10, width 17.78 and targetAspect
			// 1.778. On a 1280x1024 screen, screenAspect is 1.25 and finalScale is 1.422, so the
			// HUD camera size becomes 7.11. A screen wider than the target keeps a scale of 1.
			float height = UnityEngine.Camera.main.orthographicSize * 2f;
			float width = UnityEngine.Camera.main.aspect * height;
			float screenAspect = (float)Screen.width / Screen.height;
			float targetAspect = width / height;
			float finalScale = targetAspect / screenAspect;
			if (screenAspect > targetAspect)
			{
				finalScale = 1f;
			}
			m_hudCamera.orthographicSize = UnityEngine.Camera.main.orthographicSize * finalScale;
			RectTransform rectTransform = m_resourcePanel.EnemyHPBarContainer.GetComponent<RectTransform>();

			// Places the enemy bar beside the minimap, further left while it is expanded.
			switch (m_miniMap.Mode)
			{
				case MiniMap.ModeType.Normal:
					rectTransform.anchoredPosition = new Vector2(-250f, 20f);
					break;

				case MiniMap.ModeType.Expanded:
					rectTransform.anchoredPosition = new Vector2(-470f, 20f);
					break;
			}
		}

		public void ShowBookPopup(Entity owner)
		{
			Popup prefab = Resources.Load<Popup>("UI/Popups/Book/BookPopup");
			Game.Instance.PopupManager.CreatePopup(prefab, null, owner, Camera.main.transform.position);
		}

		public void ShowPausePopup(Entity owner)
		{

			Popup prefab = Resources.Load<Popup>("UI/Popups/Pause/PausePopup");
			Game.Instance.PopupManager.CreatePopup(prefab, null, owner, Camera.main.transform.position);
		}

		public void ShowEnemeyHPBar(Entity entity)
		{
			m_resourcePanel.EnemyHPBar.Initialize(entity);
		}

		public void EnableMouse(bool enabled)
		{
			m_raycaster.enabled = enabled;
		}

		public void FadeIn()
		{
			// The Animator trigger is set only while the object is active in the hierarchy.
			if (gameObject.activeInHierarchy)
			{
				m_content.SetTrigger("in");
			}
		}

		public void FadeOut()
		{
			if (gameObject.activeInHierarchy)
			{
				m_content.SetTrigger("out");
			}
			// The tooltip is closed even when the HUD is inactive.
			Game.Instance.TooltipManager.CloseTooltip();
		}

		public void Flash(Color color)
		{
			// Tweens to the colour over 0.04 s and yoyos back over another 0.04 s, then forces the
			// vignette to fully clear.
			m_vignette.DOColor(color, 0.04f)
				.SetLoops(2, LoopType.Yoyo)
				.OnComplete(() => { m_vignette.color = Color.clear; });
		}

		public void Letterbox(bool state, float speed)
		{
			// Turning it on squashes the bars' Y scale to 0.8, fades the HUD content out and hides
			// price and urgent popups. Turning it off restores all three.
			m_letterBox.DOScaleY((state) ? 0.8f : 1f, speed);
			if (state)
			{
				Game.Instance.Hud.FadeOut();
				Game.Instance.PopupManager.HidePopups<PricePopup>();
				Game.Instance.PopupManager.HidePopups<UrgentPopup>();
			}
			else
			{
				Game.Instance.Hud.FadeIn();
				Game.Instance.PopupManager.ShowPopups<PricePopup>();
				Game.Instance.PopupManager.ShowPopups<UrgentPopup>();
			}
		}

		public void FadeToBlack(bool state, float speed)
		{

			// Works like Letterbox but fades a full-screen CanvasGroup and leaves the HUD content
			// animation alone.
			m_screenFader.DOFade((state) ? 1 : 0, speed);
			if (state)
			{
				Game.Instance.PopupManager.HidePopups<PricePopup>();
				Game.Instance.PopupManager.HidePopups<UrgentPopup>();
			}
			else
			{
				Game.Instance.PopupManager.ShowPopups<PricePopup>();
				Game.Instance.PopupManager.ShowPopups<UrgentPopup>();
			}
		}

		private void OnZoneLoadBegin(SimulationEvent simEvent)
		{
			SimulationEvent.ZoneLoadBegin simZoneEvent = (SimulationEvent.ZoneLoadBegin)simEvent;

			// HudFlags is a bitmask, and each panel stays active only while the zone's data has
			// its bit set.
			m_miniMap.gameObject.SetActive((simZoneEvent.Zone.Data.HudFlags & ZoneData.HUDFlags.MiniMap) != 0);
			m_resourcePanel.gameObject.SetActive((simZoneEvent.Zone.Data.HudFlags & ZoneData.HUDFlags.ResourcePanel) != 0);
		}

		private void OnZoneLoadEnd(SimulationEvent simEvent)
		{
			FadeIn();
			// The flag is cleared before the popup is created, so each auto-save shows at most one
			// popup, after the next zone load ends.
			if (mAutoSaved)
			{
				mAutoSaved = false;
				{
					Popup prefab = Resources.Load<Popup>("UI/Popups/AutoSave/AutoSavePopup");
					Game.Instance.PopupManager.CreatePopup(prefab, null, null, Camera.main.transform.position);
				}
			}
		}

		private void OnAutoSave(SimulationEvent simEvent)
		{
			mAutoSaved = true;
		}
	}
}
