/*
 * Heads-up display that follows a player's avatar. Initialize caches two ResourceManager.Resource
 * counters for the bomb resources and subscribes to every player's avatar spawn and destroy
 * events. On spawn, the avatar's InventoryExt is stored in mInventoryExt and the counters snap to
 * its amounts. The avatar's pet and data-change events are hooked, and every child panel and
 * indicator is bound to the avatar; on destroy the hooks are removed and the child panels shut
 * down. Process is called from outside; it reads the stored inventory, tweens the bomb counters
 * when they change and toggles upgrade-gated widgets. Initialize must run before any spawn event,
 * because the handlers read mResources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Landetor
{
	/*
		ResourcePanel
	*/
	public class ResourcePanel : MonoBehaviour 
	{
		/// <summary>
		/// Passed to TweenTo only when a bomb count jumps by more than one; a step of one uses a
		/// duration of 0.
		/// </summary>
		[SerializeField] private float m_tweenSpeed;
		/// <summary>
		/// Scale the bomb icon is set to when a count changes, before DOScale shrinks it back to 1
		/// over m_pickupBumpFadeDuration.
		/// </summary>
		[SerializeField] private float m_pickupBumpAmount;
		[SerializeField] private float m_pickupBumpFadeDuration;

		// Anim 
		[SerializeField] private Animator m_content;

		// Bomb
		[SerializeField] private LocalizedText m_bombText;
		[SerializeField] private Image m_bombIcon;

		// Panels 
		[SerializeField] private BombPanel m_bombPanel;
		[SerializeField] private SpeedBootsPanel m_speedBootsPanel;
        [SerializeField] private FamiliarPanel m_familiarPanel; 

        // Resource indicators 
        [SerializeField] private ResourceIndicator m_goldIndicator;
		[SerializeField] private ResourceIndicator m_keyIndicator;
		[SerializeField] private ResourceIndicator m_thoriumIndicator;
        [SerializeField] private ResourceIndicator m_netherIndicator;

        // Status Meters 
        [SerializeField] private HPBar m_hpBar;
        [SerializeField] private HPBar m_bossHPBar;
		[SerializeField] private HPBar m_enemyHPBar;
		[SerializeField] private GameObject m_enemyHPBarContainer;

        [SerializeField] private Image m_portraitIcon;
		[SerializeField] private PeonPaletteSource m_portrait;

		[SerializeField] private PotionMeter m_potionMeter;
		[SerializeField] private StatusPanel m_statusPanel;
		[SerializeField] private StatusPanel m_cursePanel;

		[SerializeField] private TimerPanel m_timerPanel;
		public HPBar HpBar => m_hpBar;
		public HPBar BossHPBar => m_bossHPBar;
		public HPBar EnemyHPBar => m_enemyHPBar;
		public GameObject EnemyHPBarContainer => m_enemyHPBarContainer;
		public PotionMeter PotionMeter => m_potionMeter;
		public TimerPanel TimerPanel => m_timerPanel;


		// Data:
		[SerializeField, ResourceRef] private ResourceData m_bombResource; 
        [SerializeField, ResourceRef] private ResourceData m_tempBombResource; 

        /// <summary>
        /// Inventory of the most recently spawned avatar. It stays null until the first spawn, and
        /// Process skips the bomb update while it is null.
        /// </summary>
        InventoryExt mInventoryExt = null; 
		/// <summary>
		/// Keyed by ResourceData, so the two bomb resources must be distinct objects: the
		/// collection initializer uses Add, which throws on a duplicate key.
		/// </summary>
		Dictionary<ResourceData, ResourceManager.Resource> mResources = null; 

        [SerializeField] private LocalizedText m_versionText;
		
		//--------------------------------------------------
		// Initialize:
		//--------------------------------------------------
		public void Initialize()
		{
			// The panel starts hidden and nothing here re-enables it, so OnSpawnsAvatar plays its
			// "in" trigger only if something else has already activated it.
			gameObject.SetActive(false);

			// Cache all the resource objects
			mResources = new Dictionary<ResourceData, ResourceManager.Resource>
			{
				{ m_bombResource, new ResourceManager.Resource(m_bombResource) },
                { m_tempBombResource, new ResourceManager.Resource(m_tempBombResource) }
            };

            // Player hook-ups:
            foreach (var player in Game.Instance.Simulation.Players)
			{
				// Every player is hooked, so the player whose avatar spawned last decides what
				// mInventoryExt and the child panels follow.
				player.RegisterEvent(PlayerEvent.EventType.SpawnsAvatar, OnSpawnsAvatar);
				player.RegisterEvent(PlayerEvent.EventType.DestroysAvatar, OnDestroysAvatar);
			}

            m_versionText.Text = Game.Instance.Version;
		}

		//--------------------------------------------------
		// Process:
		//--------------------------------------------------
		public void Process()
		{
			// Bombs
			if (mInventoryExt != null)
			{
				int newBombAmount = mInventoryExt.GetResource(m_bombResource); 
                ResourceManager.Resource bombRes;
				if (mResources.TryGetValue(m_bombResource, out bombRes))
				{
					// On a change the counter tweens toward the new amount. A step of one (3 to 4)
					// is instant, and a larger jump (3 to 6) runs at m_tweenSpeed; either way the
					// shared bomb icon is bumped.
					if (bombRes.Target != newBombAmount)
					{
						bombRes.TweenTo(newBombAmount, Math.Abs(newBombAmount - bombRes.Target) > 1 ? m_tweenSpeed : 0, true);
						m_bombIcon.transform.localScale = Vector3.one * m_pickupBumpAmount;
						m_bombIcon.transform.DOScale(1.0f, m_pickupBumpFadeDuration);
					}
				}

                int newTempBombAmount = mInventoryExt.GetResource(m_tempBombResource);
                ResourceManager.Resource tempBombRes;
                if (mResources.TryGetValue(m_tempBombResource, out tempBombRes))
                {
                    // Same rule as the regular bombs, and it bumps the same icon, so the icon
                    // cannot tell which counter changed.
                    if (tempBombRes.Target != newTempBombAmount)
                    {
                        tempBombRes.TweenTo(newTempBombAmount, Math.Abs(newTempBombAmount - tempBombRes.Target) > 1 ? m_tweenSpeed : 0, true);
                        m_bombIcon.transform.localScale = Vector3.one * m_pickupBumpAmount;
                        m_bombIcon.transform.DOScale(1.0f, m_pickupBumpFadeDuration);
                    }
                }

                // Temporary bombs are appended after the regular count only while their amount is
                // positive; otherwise only the regular counter's text is shown.
                m_bombText.Text = tempBombRes.Amount > 0 ? $"{bombRes}{tempBombRes}" : bombRes.ToString();
			}

			// Enemy HP bars appear only when the show_enemy_hp upgrade is owned and the
			// ShowEnemyHP setting is on.
			m_enemyHPBarContainer.SetActive(GameData.Instance.GetUpgradeValue(Upgrade.show_enemy_hp) > 0 && GameData.Instance.ShowEnemyHP);
            var netherCanvasGroup = m_netherIndicator.GetComponent<CanvasGroup>();
            // The nether indicator is hidden through CanvasGroup alpha rather than SetActive, so
            // it stays active and keeps its layout space while locked.
            netherCanvasGroup.alpha = (GameData.Instance.GetUpgradeValue(Upgrade.othermine_unlocked) > 0) ? 1 : 0; 
            // A direct call, so it still reaches the boots panel after that panel has deactivated
            // its own GameObject.
            m_speedBootsPanel.Process();
		}

		//--------------------------------------------------
		// On Spawns Avatar:
		//--------------------------------------------------
		private void OnSpawnsAvatar(PlayerEvent playerEvent)
		{
			// Because Initialize leaves the panel inactive, an avatar spawned before anything
			// activates it gets no "in" trigger.
			if (gameObject.activeInHierarchy)
			{
				m_content.SetTrigger("in");
			}

            var spawnData = (PlayerEvent.SpawnsAvatar)playerEvent;
			spawnData.Avatar.RegisterEvent(EntityEvent.EventType.GainsPet, OnGainsPet);
			spawnData.Avatar.RegisterEvent(EntityEvent.EventType.LosesPet, OnLosesPet);
			spawnData.Avatar.RegisterEvent(EntityEvent.EventType.DataChange, OnDataChange);

			// Replaces any earlier inventory. The zero-duration TweenTo calls below snap both bomb
			// counters to the new avatar's amounts instead of animating from the old ones.
			mInventoryExt = spawnData.Avatar.GetExtension<InventoryExt>(); 
			if (mInventoryExt != null)
			{
				foreach (var res in mResources)
				{
					var amount = mInventoryExt.GetResource(res.Key); 
					res.Value.TweenTo(amount, 0.0f, true);
				}
			}

			// Each child widget is bound to the new avatar and reads its own data from it.
			m_potionMeter.Initialize(spawnData.Avatar);
			m_statusPanel.Initialize(spawnData.Avatar);
			m_cursePanel.Initialize(spawnData.Avatar);
			m_timerPanel.Initialize(spawnData.Avatar);
			m_hpBar.Initialize(spawnData.Avatar);
			m_bombPanel.Initialize(spawnData.Avatar);
			m_speedBootsPanel.Initialize(spawnData.Avatar);
			m_goldIndicator.Initialize(spawnData.Avatar);
			m_keyIndicator.Initialize(spawnData.Avatar);
			m_thoriumIndicator.Initialize(spawnData.Avatar);
            m_netherIndicator.Initialize(spawnData.Avatar);

            // The familiar panel is set up only when the avatar has a PetOwnerExt; whatever GetPet
            // returns for the primary slot is passed on as is.
            var petOwner = spawnData.Avatar.GetExtension<PetOwnerExt>();
			if (petOwner != null)
			{
				var spawnedPet = petOwner.GetPet(PetOwnerExt.PetSlotType.Primary);
				m_familiarPanel.Initialize(spawnedPet);
			}

			m_portraitIcon.sprite = spawnData.Avatar.Data.Portrait;
            m_portrait.SetColor(GameData.Instance.PeonColor);
        }

		//--------------------------------------------------
		// On Destroys Avatar:
		//--------------------------------------------------
		private void OnDestroysAvatar(PlayerEvent playerEvent)
		{
			// Set unconditionally, unlike the "in" trigger on spawn, which depends on the panel
			// being active.
			m_content.SetTrigger("out");

			var destroyData = (PlayerEvent.DestroysAvatar)playerEvent;
			// Removes the same three handlers OnSpawnsAvatar registered, using the same method
			// groups so the registrations match.
			destroyData.Avatar.UnregisterEvent(EntityEvent.EventType.GainsPet, OnGainsPet);
			destroyData.Avatar.UnregisterEvent(EntityEvent.EventType.LosesPet, OnLosesPet);
			destroyData.Avatar.UnregisterEvent(EntityEvent.EventType.DataChange, OnDataChange);

			if (mInventoryExt != null)
			foreach (var res in mResources)
			{
				var amount = mInventoryExt.GetResource(res.Key);
				res.Value.TweenTo(-amount, 0.0f, true);
			}

			m_potionMeter.Shutdown();
			m_statusPanel.Shutdown();
			m_cursePanel.Shutdown();
			m_timerPanel.Shutdown();

			m_bombPanel.Shutdown();
			m_speedBootsPanel.Shutdown();
			m_familiarPanel.Shutdown();
			m_goldIndicator.Shutdown();
			m_keyIndicator.Shutdown();
			m_thoriumIndicator.Shutdown();
            m_netherIndicator.Shutdown();
        }

		//--------------------------------------------------
		// On Gains Pet:
		//--------------------------------------------------
		private void OnGainsPet(Entity target, EntityEvent entityEvent)
		{
			var petData = (EntityEvent.GainsPet)entityEvent;
			// A newly gained pet replaces whatever the familiar panel showed.
			m_familiarPanel.Initialize(petData.Pet);
		}
		//--------------------------------------------------
		// On Lose Pet:
		//--------------------------------------------------
		private void OnLosesPet(Entity target, EntityEvent entityEvent)
		{
			// Any lost pet clears the familiar panel; which pet was lost is not checked.
			m_familiarPanel.Shutdown();
		}

		//--------------------------------------------------
		// On Data Change:
		//--------------------------------------------------
		private void OnDataChange(Entity target, EntityEvent entityEvent)
		{
			// The portrait comes from the entity that raised the event, but the colour comes from
			// the global GameData.Instance.PeonColor.
			m_portraitIcon.sprite = target.Data.Portrait;
            m_portrait.SetColor(GameData.Instance.PeonColor);
        }
	}
}
