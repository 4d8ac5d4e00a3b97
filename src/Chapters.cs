/*
 * Four Chapter subclasses that fill UI pages from game data. The familiar, potion and relic
 * chapters each clone a template list item once per entry of a GameData collection. They show the
 * focused or clicked entry in an info panel and scroll the list so the focused item stays in view.
 * The player chapter reads the avatar's extensions and GameData to fill health, damage, resources,
 * play time, familiar level, and grids of relics, potions, blessings and curses, and it toggles
 * labels by Story or Rogue mode.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Landetor
{
	/// <summary>
	/// Catalogue of familiars with two tabs; each tab button's UserData tag, "info" or "abilities",
	/// chooses the visible content group and the title.
	/// </summary>
	public class FamiliarChapter : Chapter
	{
		/// <summary>
		/// Pairs a tab button's UserData tag with the title text shown while that tab is selected.
		/// </summary>
		[System.Serializable]
		public class TitleData
		{
			public string tag;

			public LocID locID;
		}

		[SerializeField]
		private UIButtonGroup m_buttonGroup;

		[SerializeField]
		private RectTransform m_content;

		[SerializeField]
		private EntityListItem m_itemTemplate;

		[SerializeField]
		private ScrollRect m_scrollRect;

		[SerializeField]
		private ItemInfoPanel m_infoPanel;

		[SerializeField]
		private CanvasGroup m_infoContent;

		[SerializeField]
		private CanvasGroup m_abilitiesContent;

		[SerializeField]
		private LocalizedText m_titleText;

		[SerializeField]
		private List<TitleData> m_titles;

		[SerializeField]
		[EventRef]
		private string m_navigateAudio;

		/// <summary>
		/// Builds one list item per familiar in collection order. Focusing an item runs both
		/// OnClick and OnFocus, so moving the selection updates the info panel and the scroll
		/// position without a click. The first item becomes m_focus only if the base class left it
		/// null.
		/// </summary>
		public override void Initialize(Entity avatar)
		{
			foreach (DataObject item in GameData.Instance.FamiliarCollection)
			{
				EntityData entityData = item as EntityData;
				EntityListItem entityListItem = Object.Instantiate(m_itemTemplate, m_content, false);
				entityListItem.Initialize(entityData);
				entityListItem.OnClicked.AddListener(OnClick);
				entityListItem.OnFocused.AddListener(OnClick);
				entityListItem.OnFocused.AddListener(OnFocus);
				if (m_focus == null)
				{
					m_focus = entityListItem.gameObject;
				}
			}
			// The template is destroyed after every clone exists, so it never shows as an extra
			// entry; the immediate rebuild gives the clones the offsets that OnFocus reads.
			Object.Destroy(m_itemTemplate.gameObject);
			LayoutRebuilder.ForceRebuildLayoutImmediate(m_content);
		}

		public void CycleTabs(int direction)
		{
			m_buttonGroup.Cycle(direction);
		}

		/// <summary>
		/// Tabs switch content by alpha only, and a tag other than "info" or "abilities" hides both
		/// groups. The first TitleData with an equal tag sets the title; with no match, the
		/// previous title stays.
		/// </summary>
		public void TabSelected(UIButton button)
		{
			m_infoContent.alpha = ((button.UserData == "info") ? 1 : 0);
			m_abilitiesContent.alpha = ((button.UserData == "abilities") ? 1 : 0);
			foreach (TitleData title in m_titles)
			{
				if (title.tag == button.UserData)
				{
					m_titleText.LocID = title.locID;
					break;
				}
			}
			RuntimeManager.PlayOneShot(m_navigateAudio);
		}

		private void OnClick(UIButton button)
		{
			// Casts without checks, so the button must be a UIListItem whose Data is EntityData.
			UIListItem uIListItem = button as UIListItem;
			m_infoPanel.Initialize(uIListItem.Data as EntityData, GameData.Instance.FamiliarCollection);
		}

		protected override void OnActivate()
		{
			m_buttonGroup.Select(0);
		}

		/// <summary>
		/// Keeps the focused item visible. With items anchored to the content's top, offsetMin.y is
		/// the item's bottom edge below that top, and distanceBelow is how far the edge lies past
		/// one viewport height. Items within the first viewport scroll to the top. Lower items
		/// scroll by distanceBelow over the scrollable range plus a 0.2 margin, clamped to 0..1.
		/// For example, a viewport of 400, content of 1400 and a bottom edge at -700 give 300/1000
		/// + 0.2 = 0.5.
		/// </summary>
		private void OnFocus(UIButton button)
		{
			RectTransform component = button.GetComponent<RectTransform>();
			float verticalNormalizedPosition = 1f;
			float distanceBelow = 0f - (component.offsetMin.y + m_scrollRect.viewport.sizeDelta.y);
			if (distanceBelow > 0f)
			{
				float scrollFraction = Mathf.Clamp01(distanceBelow / (m_scrollRect.content.sizeDelta.y - m_scrollRect.viewport.sizeDelta.y) + 0.2f);
				verticalNormalizedPosition = 1f - scrollFraction;
			}
			m_scrollRect.DOVerticalNormalizedPos(verticalNormalizedPosition, 0.1f);
		}
	}
	/// <summary>
	/// Status page for the avatar, filled in one Initialize call; the relic, potion and blessing
	/// templates serve as the first entry of their grids instead of being destroyed.
	/// </summary>
	public class PlayerChapter : Chapter
	{
		[SerializeField]
		private LocalizedText m_nameText;

		[SerializeField]
		private LocalizedText m_healthText;

		[SerializeField]
		private LocalizedText m_meleeDamageText;

		[SerializeField]
		private LocalizedText m_rangedDamageText;

		[SerializeField]
		private LocalizedText m_bombDamageText;

		[SerializeField]
		private LocalizedText m_goldIntegrityText;

		[SerializeField]
		private LocalizedText m_timeText;

		[SerializeField]
		private LocalizedText m_goldText;

		[SerializeField]
		private LocalizedText m_thoriumText;

		[SerializeField]
		private LocalizedText m_netherText;

		/// <summary>
		/// The objects below are switched on or off in Initialize by game mode, gold sign or
		/// unlocked upgrades.
		/// </summary>
		[Header("Conditional")]
		[SerializeField]
		private GameObject m_netherIndicator;

		[SerializeField]
		private GameObject m_integrityIndicator;

		[SerializeField]
		private GameObject m_timeLabel;

		[SerializeField]
		private GameObject m_rogueModeTimeLabel;

		[SerializeField]
		private GameObject m_goldLabel;

		[SerializeField]
		private GameObject m_rogueModeGoldLabel;

		[SerializeField]
		private GameObject m_debtLabel;

		[Header("Upgrades")]
		[SerializeField]
		private UpgradePanelStory m_storyUpgradePanel;

		[SerializeField]
		private UpgradePanelRogue m_rogueUpgradePanel;

		[Header("Peasant")]
		[SerializeField]
		private Selectable m_peon;

		[SerializeField]
		private RectTransform m_sack;

		[SerializeField]
		private Image m_bodyIcon;

		[SerializeField]
		private PeonPaletteSource m_body;

		[SerializeField]
		private RectTransform m_weapon;

		[SerializeField]
		private Image m_bird;

		[SerializeField]
		private Image m_crown;

		[SerializeField]
		private LocalizedText m_crownText;

		[Header("Familiar")]
		[SerializeField]
		private GameObject m_petIndicator;

		[SerializeField]
		private LocalizedText m_maxLevelText;

		[SerializeField]
		private LocalizedText m_levelText;

		[SerializeField]
		private LocalizedText m_xpText;

		[SerializeField]
		private Image m_xpBar;

		/// <summary>
		/// Passed as the duration of the XP bar fill tween, so a larger value fills more slowly.
		/// </summary>
		[SerializeField]
		private float m_fillSpeed;

		[SerializeField]
		private LocID m_levelLocID;

		[Header("Relics")]
		[SerializeField]
		private Transform m_relicLayout;

		[SerializeField]
		private EntityListItem m_relicTemplate;

		[SerializeField]
		private GameObject m_noRelics;

		[Header("Potions")]
		[SerializeField]
		private Transform m_potionLayout;

		[SerializeField]
		private EntityListItem m_potionTemplate;

		[SerializeField]
		private GameObject m_noPotions;

		[Header("Blessings")]
		[SerializeField]
		private Transform m_blessingLayout;

		[SerializeField]
		private BlessingListItem m_blessingTemplate;

		[SerializeField]
		private GameObject m_noBlessings;

		[Header("Misc")]
		[SerializeField]
		private ScrollRect m_scrollRect;

		/// <summary>
		/// Uses the avatar's inventory, health, damage, stats and pet owner extensions without null
		/// checks, so all of them must be present.
		/// </summary>
		public override void Initialize(Entity avatar)
		{
			VisualExt visual = avatar.GetExtension<VisualExt>();
			InventoryExt inventory = avatar.GetExtension<InventoryExt>();
			HealthExt health = avatar.GetExtension<HealthExt>();
			DamageExt damage = avatar.GetExtension<DamageExt>();
			StatsExt stats = avatar.GetExtension<StatsExt>();
			PetOwnerExt petOwner = avatar.GetExtension<PetOwnerExt>();
			m_nameText.Text = Localizer.instance.GetLocString(avatar.Data.DisplayName);
			m_bodyIcon.sprite = avatar.Data.Icon;
			m_body.SetColor(GameData.Instance.PeonColor);
			// Weapon and sack art appear only when something is equipped in slot 0 of that slot
			// type.
			EquipmentExt weapon = inventory.GetEquipment("weapon", 0);
			m_weapon.gameObject.SetActive(weapon != null);
			EquipmentExt sack = inventory.GetEquipment("sack", 0);
			m_sack.gameObject.SetActive(sack != null);
			// Padding is added as a green "+n" whenever the avatar can hold any padding, even if
			// its current padding is 0.
			if (health.MaxPadding > 0)
			{
				m_healthText.Text = string.Format("{0}/{1} <color=#31D6A5>+{2}</color>", health.CurrentHP, health.MaxHP, health.Padding);
			}
			else
			{
				m_healthText.Text = $"{health.CurrentHP}/{health.MaxHP}";
			}
			m_meleeDamageText.Text = $"{damage.DamageCategory1}";
			m_rangedDamageText.Text = $"{damage.DamageCategory3}";
			m_bombDamageText.Text = $"{damage.DamageCategory4}";
			m_goldIntegrityText.Text = $"{Game.Instance.ResourceManager.GoldKeepPercent}%";
			int gold = inventory.GetResource(GameData.Instance.GoldResource);
			int thorium = inventory.GetResource(GameData.Instance.ThoriumResource);
			int nether = inventory.GetResource(GameData.Instance.NetherResource);
			// Story mode with non-negative gold shows the amount and, in parentheses, the part the
			// resource manager would retain; Rogue mode and negative gold show the bare number.
			// For example, gold of -30 shows "-30", turns on only the debt label and hides both
			// gold labels.
			int goldRetainAmount = Game.Instance.ResourceManager.GetGoldRetainAmount(gold);
			m_goldText.Text = ((gold >= 0 && Game.Instance.Mode == Game.GameMode.Story) ? $"{gold} ({goldRetainAmount})" : gold.ToString());
			m_thoriumText.Text = $"{thorium}";
			m_netherText.Text = $"{nether}";
			m_integrityIndicator.SetActive(Game.Instance.Mode == Game.GameMode.Story);
			m_rogueModeGoldLabel.SetActive(Game.Instance.Mode == Game.GameMode.Rogue && gold >= 0);
			m_timeLabel.SetActive(Game.Instance.Mode == Game.GameMode.Story);
			m_rogueModeTimeLabel.SetActive(Game.Instance.Mode == Game.GameMode.Rogue);
			m_goldLabel.SetActive(Game.Instance.Mode == Game.GameMode.Story && gold >= 0);
			m_debtLabel.SetActive(gold < 0);
			m_netherIndicator.SetActive(GameData.Instance.GetUpgradeValue(Upgrade.othermine_unlocked) > 0);
			// Only the primary pet slot drives the familiar section; with no pet, the indicator is
			// hidden and the level, XP and bar keep their previous values.
			Entity pet = petOwner.GetPet(PetOwnerExt.PetSlotType.Primary);
			if (pet != null)
			{
				FamiliarData familiar = pet.Data as FamiliarData;
				m_bird.sprite = familiar.Portrait;
				m_bird.SetNativeSize();
				InventoryExt petInventory = pet.GetExtension<InventoryExt>();
				if (petInventory != null)
				{
					int xp = petInventory.GetResource(GameData.Instance.XPResource);
					if (familiar != null)
					{
						int currentLevel = 1;
						int nextThreshold = 1;
						int lastThreshold = 0;
						// The levels hold ascending XP thresholds. currentLevel ends as the level
						// (starting at 1), nextThreshold as the next threshold and lastThreshold as
						// the last threshold reached. For example, with levels {10, 30} and 15 XP,
						// this gives level 2, the bar goes from 10 to 30, and the fill is 5/20 = 0.25.
						foreach (int level in familiar.Levels)
						{
							nextThreshold = level;
							if (xp < level)
							{
								break;
							}
							currentLevel++;
							lastThreshold = level;
						}
						// Passing every threshold leaves currentLevel one above the threshold
						// count: with levels {10, 30} and 40 XP, the level is 3, the XP text is
						// empty and the bar fills completely.
						bool isMaxLevel = currentLevel == familiar.Levels.Count + 1;
						m_maxLevelText.gameObject.SetActive(isMaxLevel);
						m_levelText.Text = $"{Localizer.instance.GetLocString(familiar.DisplayName)} - {Localizer.instance.FormatLocString(m_levelLocID, currentLevel)}";
						m_xpText.Text = ((!isMaxLevel) ? $"{xp}/{nextThreshold}" : string.Empty);
						m_xpBar.DOFillAmount((float)(isMaxLevel ? 1.0 : ((float)(xp - lastThreshold) / (float)(nextThreshold - lastThreshold))), m_fillSpeed);
					}
				}
			}
			m_petIndicator.SetActive(pet != null);
			// Timer is in seconds; hours are passed only when non-zero, so the format string from
			// Util receives three values or just minutes and seconds. For example, 3725 seconds
			// gives 1, 2 and 5, while 125 seconds gives 2 and 5.
			System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(stats.Timer);
			string timeFormatString = Util.GetTimeFormatString(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			if (timeSpan.Hours > 0)
			{
				m_timeText.FormatText(timeFormatString, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			}
			else
			{
				m_timeText.FormatText(timeFormatString, timeSpan.Minutes, timeSpan.Seconds);
			}
			List<ItemData> items = new List<ItemData>();
			InventoryExt.GetItems(avatar, items);
			EntityListItem relicItem = null;
			foreach (ItemData item in items)
			{
				if ((item.Hint & ItemData.ItemHint.Relic) != 0)
				{
					// The first match reuses the template itself and later matches clone it into
					// the layout, so relicItem is non-null after the loop exactly when a relic was
					// found.
					relicItem = ((!(relicItem == null)) ? Object.Instantiate(m_relicTemplate, m_relicLayout, false) : m_relicTemplate);
					relicItem.Initialize(item);
					relicItem.OnFocused.AddListener(OnFocus);
				}
			}
			// With no relics, the template is hidden and made non-interactable so it cannot be
			// selected, and the placeholder is shown instead.
			m_relicTemplate.gameObject.SetActive(relicItem != null);
			m_relicTemplate.interactable = relicItem != null;
			m_noRelics.SetActive(relicItem == null);
			EntityListItem potionItem = null;
			foreach (ItemData item in items)
			{
				if ((item.Hint & ItemData.ItemHint.Potion) != 0)
				{
					potionItem = ((!(potionItem == null)) ? Object.Instantiate(m_potionTemplate, m_potionLayout, false) : m_potionTemplate);
					potionItem.Initialize(item);
					potionItem.OnFocused.AddListener(OnFocus);
				}
			}
			m_potionTemplate.gameObject.SetActive(potionItem != null);
			m_potionTemplate.interactable = potionItem != null;
			m_noPotions.SetActive(potionItem == null);
			BlessingListItem blessingListItem = null;
			// Blessings, major curses and minor curses share one grid and template, so the order
			// of these three passes is their display order; each pass relies on GetStatusEffect
			// returning an effect for the item.
			foreach (ItemData item in items)
			{
				if (item.IsBlessing)
				{
					blessingListItem = ((!(blessingListItem == null)) ? Object.Instantiate(m_blessingTemplate, m_blessingLayout, false) : m_blessingTemplate);
					blessingListItem.Initialize(item);
					StatusEffectExt statusEffect = health.GetStatusEffect(item);
					blessingListItem.SetMetaData(statusEffect.Level, statusEffect.Sticky);
					blessingListItem.OnFocused.AddListener(OnFocus);
				}
			}
			foreach (ItemData item in items)
			{
				if (item.IsCurse && !item.IsMinor)
				{
					blessingListItem = ((!(blessingListItem == null)) ? Object.Instantiate(m_blessingTemplate, m_blessingLayout, false) : m_blessingTemplate);
					blessingListItem.Initialize(item);
					StatusEffectExt statusEffect = health.GetStatusEffect(item);
					// Major curses pass level 0 instead of their status effect level, unlike
					// blessings and minor curses.
					blessingListItem.SetMetaData(0, statusEffect.Sticky);
					blessingListItem.OnFocused.AddListener(OnFocus);
				}
			}
			foreach (ItemData item in items)
			{
				if (item.IsCurse && item.IsMinor)
				{
					blessingListItem = ((!(blessingListItem == null)) ? Object.Instantiate(m_blessingTemplate, m_blessingLayout, false) : m_blessingTemplate);
					blessingListItem.Initialize(item);
					StatusEffectExt statusEffect = health.GetStatusEffect(item);
					blessingListItem.SetMetaData(statusEffect.Level, statusEffect.Sticky);
					blessingListItem.OnFocused.AddListener(OnFocus);
				}
			}
			m_blessingTemplate.gameObject.SetActive(blessingListItem != null);
			m_blessingTemplate.interactable = blessingListItem != null;
			m_noBlessings.SetActive(blessingListItem == null);
			// Both upgrade panels are initialized in every mode, and either one can call
			// OnSackFocused to move the focus onto one of its buttons.
			m_storyUpgradePanel.Initialize(avatar, OnSackFocused);
			m_rogueUpgradePanel.Initialize(avatar, OnSackFocused);
			if (Game.Instance.Mode == Game.GameMode.Rogue)
			{
				// Navigation is a struct, so it is copied, edited and assigned back; in Rogue
				// mode, every direction from the peon leads to the bottle upgrade.
				Navigation navigation = m_peon.navigation;
				navigation.selectOnDown = m_rogueUpgradePanel.BottleUpgrade;
				navigation.selectOnLeft = m_rogueUpgradePanel.BottleUpgrade;
				navigation.selectOnRight = m_rogueUpgradePanel.BottleUpgrade;
				navigation.selectOnUp = m_rogueUpgradePanel.BottleUpgrade;
				m_peon.navigation = navigation;
				// Picks the last crown whose UserData is at or below the othermine_count upgrade
				// value, which relies on CrownCollection being sorted by ascending UserData. With
				// UserData {0, 3, 6} and a count of 4, the second crown is chosen.
				ItemData itemData = null;
				int upgradeValue = GameData.Instance.GetUpgradeValue(Upgrade.othermine_count);
				foreach (ItemData crown in GameData.Instance.CrownCollection)
				{
					if (crown.UserData > upgradeValue)
					{
						break;
					}
					itemData = crown;
				}
				m_crown.sprite = itemData.Icon;
				// The count label is set only when the count is positive; otherwise it keeps its
				// authored text.
				if (upgradeValue > 0)
				{
					m_crownText.Text = $"{upgradeValue}";
					return;
				}
			}
			else
			{
				m_crown.gameObject.SetActive(value: false);
				m_crownText.gameObject.SetActive(value: false);
			}
		}

		/// <summary>
		/// Applies the sprite to every Image on the transform and its children, resizing each to
		/// the sprite's native size.
		/// </summary>
		private void SetSprite(RectTransform transform, Sprite sprite)
		{
			Image[] images = transform.GetComponentsInChildren<Image>();
			foreach (Image image in images)
			{
				image.sprite = sprite;
				image.SetNativeSize();
			}
		}

		/// <summary>
		/// Runs once per button because it unsubscribes itself. The previous focus target's button
		/// is made non-interactable and the newly focused button becomes m_focus, so m_focus must
		/// already hold an object with a UIButton.
		/// </summary>
		private void OnSackFocused(UIButton button)
		{
			button.OnFocused.RemoveListener(OnSackFocused);
			m_focus.GetComponent<UIButton>().interactable = false;
			m_focus = button.gameObject;
		}

		/// <summary>
		/// Same scroll rule as FamiliarChapter.OnFocus, but the items sit in a GridLayoutGroup
		/// inside the content, so the grid's top offset is added to measure from the content's top.
		/// The position is set at once instead of tweened.
		/// </summary>
		private void OnFocus(UIButton button)
		{
			RectTransform itemRect = button.GetComponent<RectTransform>();
			GridLayoutGroup grid = button.GetComponentInParent<GridLayoutGroup>();
			RectTransform gridRect = grid.GetComponent<RectTransform>();
			float verticalNormalizedPosition = 1f;
			float distanceBelow = 0f - (gridRect.offsetMax.y + itemRect.offsetMin.y + m_scrollRect.viewport.sizeDelta.y);
			if (distanceBelow > 0f)
			{
				float scrollFraction = Mathf.Clamp01(distanceBelow / (m_scrollRect.content.sizeDelta.y - m_scrollRect.viewport.sizeDelta.y) + 0.2f);
				verticalNormalizedPosition = 1f - scrollFraction;
			}
			m_scrollRect.verticalNormalizedPosition = verticalNormalizedPosition;
		}
	}
	/// <summary>
	/// Potion catalogue with the same build, click and scroll behaviour as FamiliarChapter, over
	/// PotionCollection and without tabs.
	/// </summary>
	public class PotionChapter : Chapter
	{
		[SerializeField]
		private RectTransform m_content;

		[SerializeField]
		private EntityListItem m_itemTemplate;

		[SerializeField]
		private ScrollRect m_scrollRect;

		[SerializeField]
		private ItemInfoPanel m_infoPanel;

		public override void Initialize(Entity avatar)
		{
			foreach (DataObject item in GameData.Instance.PotionCollection)
			{
				EntityData entityData = item as EntityData;
				EntityListItem entityListItem = Object.Instantiate(m_itemTemplate, m_content, false);
				entityListItem.Initialize(entityData);
				entityListItem.OnClicked.AddListener(OnClick);
				entityListItem.OnFocused.AddListener(OnClick);
				entityListItem.OnFocused.AddListener(OnFocus);
				if (m_focus == null)
				{
					m_focus = entityListItem.gameObject;
				}
			}
			Object.Destroy(m_itemTemplate.gameObject);
			LayoutRebuilder.ForceRebuildLayoutImmediate(m_content);
		}

		private void OnClick(UIButton button)
		{
			UIListItem uIListItem = button as UIListItem;
			m_infoPanel.Initialize(uIListItem.Data as EntityData, GameData.Instance.PotionCollection);
		}

		private void OnFocus(UIButton button)
		{
			RectTransform component = button.GetComponent<RectTransform>();
			float verticalNormalizedPosition = 1f;
			float distanceBelow = 0f - (component.offsetMin.y + m_scrollRect.viewport.sizeDelta.y);
			if (distanceBelow > 0f)
			{
				float scrollFraction = Mathf.Clamp01(distanceBelow / (m_scrollRect.content.sizeDelta.y - m_scrollRect.viewport.sizeDelta.y) + 0.2f);
				verticalNormalizedPosition = 1f - scrollFraction;
			}
			m_scrollRect.DOVerticalNormalizedPos(verticalNormalizedPosition, 0.1f);
		}
	}
	/// <summary>
	/// Relic catalogue built the same way as PotionChapter, over RelicCollection.
	/// </summary>
	public class RelicChapter : Chapter
	{
		[SerializeField]
		private RectTransform m_content;

		[SerializeField]
		private EntityListItem m_itemTemplate;

		[SerializeField]
		private ScrollRect m_scrollRect;

		[SerializeField]
		private ItemInfoPanel m_infoPanel;

		public override void Initialize(Entity avatar)
		{
			foreach (DataObject item in GameData.Instance.RelicCollection)
			{
				EntityData entityData = item as EntityData;
				EntityListItem entityListItem = Object.Instantiate(m_itemTemplate, m_content, false);
				entityListItem.Initialize(entityData);
				entityListItem.OnClicked.AddListener(OnClick);
				entityListItem.OnFocused.AddListener(OnClick);
				entityListItem.OnFocused.AddListener(OnFocus);
				if (m_focus == null)
				{
					m_focus = entityListItem.gameObject;
				}
			}
			Object.Destroy(m_itemTemplate.gameObject);
			LayoutRebuilder.ForceRebuildLayoutImmediate(m_content);
		}

		private void OnClick(UIButton button)
		{
			UIListItem uIListItem = button as UIListItem;
			m_infoPanel.Initialize(uIListItem.Data as EntityData, GameData.Instance.RelicCollection);
		}

		private void OnFocus(UIButton button)
		{
			RectTransform component = button.GetComponent<RectTransform>();
			float verticalNormalizedPosition = 1f;
			float distanceBelow = 0f - (component.offsetMin.y + m_scrollRect.viewport.sizeDelta.y);
			if (distanceBelow > 0f)
			{
				float scrollFraction = Mathf.Clamp01(distanceBelow / (m_scrollRect.content.sizeDelta.y - m_scrollRect.viewport.sizeDelta.y) + 0.2f);
				verticalNormalizedPosition = 1f - scrollFraction;
			}
			m_scrollRect.DOVerticalNormalizedPos(verticalNormalizedPosition, 0.1f);
		}
	}
}
