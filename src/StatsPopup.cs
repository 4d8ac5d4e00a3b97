/*
 * Shows the end-of-run summary for the owner: a death or survival header, play time, gold and
 * thorium, then animated grids of enemies killed, relics held and blueprints found. Initialize
 * fills the header and keeps the grids hidden. The first Advance reveals the content, hides any
 * CrownPopup and starts PopulateData; the next Advance stops that coroutine and confirms.
 * PopulateData filters and sorts the three lists, shrinks the grids when they hold many entries,
 * then fills enemies, relics and blueprints in turn. All waits use real time, so the reveal still
 * runs with the time scale at zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class StatsPopup : ConfirmationPopup
    {
        [SerializeField]
        private float m_scrollSpeed = 1f;

        /// <summary>
        /// Total entry count across the three grids at which all of them switch to m_rescaleSize
        /// and m_rescaleSpacing.
        /// </summary>
        [SerializeField]
        private int m_rescaleThreshold = 30;

        [SerializeField]
        private ScrollRect m_scrollRect;

        [SerializeField]
        private GameObject m_content;

        [SerializeField]
        private LocalizedText m_nameText;

        [SerializeField]
        private LocalizedText m_deathSummaryText;

        [SerializeField]
        private LocalizedText m_timeText;

        [SerializeField]
        private LocalizedText m_goldText;

        [SerializeField]
        private LocalizedText m_thoriumText;

        [SerializeField]
        private GameObject m_goldLabel;

        [SerializeField]
        private GameObject m_rogueModeGoldLabel;

        [SerializeField]
        private GameObject m_debtLabel;

        [SerializeField]
        private StatsListItem m_template;

        [Header("Rogue Mode")]
        [SerializeField]
        private GameObject m_streakIndicator;

        [SerializeField]
        private LocalizedText m_streakText;

        [Upgrade]
        [SerializeField]
        private string m_streakUpgrade;

        [SerializeField]
        private Image m_crownIcon;

        [Header("Enemies")]
        [SerializeField]
        private GridLayoutGroup m_enemyLayout;

        [SerializeField]
        private GameObject m_noEnemies;

        [Header("Relics")]
        [SerializeField]
        private GridLayoutGroup m_relicLayout;

        [SerializeField]
        private GameObject m_noRelics;

        [Header("Blueprints")]
        [SerializeField]
        private GridLayoutGroup m_blueprintLayout;

        [SerializeField]
        private GameObject m_noBlueprints;

        [Header("Misc")]
        [SerializeField]
        private LocalizedText m_advanceText;

        [SerializeField]
        private LocID m_advanceLocID;

        [SerializeField]
        private LocID m_deathLocID;

        [SerializeField]
        private LocID m_lifeLocID;

        [SerializeField]
        private Vector2 m_rescaleSize;

        [SerializeField]
        private Vector2 m_rescaleSpacing;

        /// <summary>
        /// Working lists for the populate coroutines. The enemy and blueprint lists are emptied as
        /// entries are grouped; the relic list is only iterated.
        /// </summary>
        private List<EntityData> mKillHistory = new List<EntityData>();
        private List<ItemData> mCurrentItems = new List<ItemData>();
        private List<ItemData> mBlueprintHistory = new List<ItemData>();


        /// <summary>
        /// Handle of the PopulateData run, so the second Advance can stop it.
        /// </summary>
        private Coroutine mCoroutine;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            // Turn everything off
            m_content.SetActive(false);
            m_enemyLayout.gameObject.SetActive(false);
            m_relicLayout.gameObject.SetActive(false);
            m_blueprintLayout.gameObject.SetActive(false);
            m_template.gameObject.SetActive(false);

            // A dead owner gets the death header with killer and generic flavor text. A living
            // owner gets the survival header plus the streak count and crown.
            if (!mOwner.Alive)
            {
                m_crownIcon.gameObject.SetActive(false);
                m_streakIndicator.SetActive(false);

                m_nameText.Text = Localizer.instance.FormatLocString(m_deathLocID, Localizer.instance.GetLocString(owner.Data.DisplayName));

                LocID killerLocID = Localizer.InvalidLocID;
                if (mOwner.KillerSource != null)
                {
                    EnemyData ed = mOwner.KillerSource.Data as EnemyData;
                    if (ed != null)
                        killerLocID = ed.GetRandomDeathFlavor();
                }

                LocID genericLocID = GameData.Instance.GetRandomDeathFlavor();
                // With a killer flavor, the two lines are joined by a space; without one, they are
                // concatenated with no separator.
                m_deathSummaryText.Text = string.Format(killerLocID != Localizer.InvalidLocID ? "{0} {1}" : "{0}{1}", Localizer.instance.GetLocString(killerLocID), Localizer.instance.GetLocString(genericLocID));
            }
            else
            {
                m_nameText.Text = Localizer.instance.FormatLocString(m_lifeLocID, Localizer.instance.GetLocString(owner.Data.DisplayName));

                int streakCount = GameData.Instance.GetUpgradeValue(m_streakUpgrade);
                // Walks the crowns until one needs more than the current streak, leaving the icon
                // on the last crown reached. For example, thresholds 1, 5 and 10 with a streak of
                // 7 show the crown for 5. This relies on CrownCollection being ordered by
                // UserData. If the first threshold already exceeds the streak, the icon keeps its
                // previous sprite.
                foreach (ItemData itemData in GameData.Instance.CrownCollection)
                {
                    if (itemData.UserData > streakCount)
                        break;

                    m_crownIcon.sprite = itemData.Icon;
                    m_crownIcon.SetNativeSize();
                }
                m_streakText.Text = string.Format("{0}", streakCount);
            }

            StatsExt stats = owner.GetExtension<StatsExt>();

            TimeSpan timeSpan = TimeSpan.FromSeconds(stats.Timer);
            // Hours are passed to the format only when nonzero. For example, 3725 seconds supplies
            // 1, 2 and 5, while 125 seconds supplies 2 and 5.
            string timeFormat = Util.GetTimeFormatString(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

            if (timeSpan.Hours > 0)
                m_timeText.FormatText(timeFormat, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            else
                m_timeText.FormatText(timeFormat, timeSpan.Minutes, timeSpan.Seconds);

            var gold = new ResourceManager.Resource(GameData.Instance.GoldResource) { Amount = GameData.Instance.GetUpgradeValue(Upgrade.gold_collected) };
            var goldRetained = new ResourceManager.Resource(GameData.Instance.GoldResource) { Amount = GameData.Instance.GetUpgradeValue(Upgrade.gold_retained) };
            var thorium = new ResourceManager.Resource(GameData.Instance.ThoriumResource) { Amount = GameData.Instance.GetUpgradeValue(Upgrade.thorium_collected) };
            // Story mode with non-negative gold shows "collected (retained)". Rogue mode or
            // negative gold shows only the collected amount.
            m_goldText.Text = gold.Amount >= 0 && Game.Instance.Mode == Game.GameMode.Story ? string.Format("{0} ({1})", gold, goldRetained) : gold.ToString();
            m_thoriumText.Text = thorium.ToString();
            // Negative collected gold shows only the debt label; otherwise, the label matching the
            // game mode is shown.
            m_rogueModeGoldLabel.SetActive(Game.Instance.Mode == Game.GameMode.Rogue && gold.Amount >= 0);
            m_goldLabel.SetActive(Game.Instance.Mode == Game.GameMode.Story && gold.Amount >= 0);
            m_debtLabel.SetActive(gold.Amount < 0);
        }

        public void Advance()
        {
            // The first call reveals the content and starts populating. Any later call stops the
            // coroutine, finished or not, and confirms.
            if (!m_content.activeSelf)
            {
                m_content.SetActive(true);
                m_advanceText.LocID = m_advanceLocID;
                Animator.SetInteger("state", 1);

                // Hide previous popup
                Game.Instance.PopupManager.HidePopups<CrownPopup>();

                mCoroutine = StartCoroutine(PopulateData());
            }
            else
            {
                StopCoroutine(mCoroutine);
                Confirm();
            }
        }

        public void Scroll(float delta)
        {
            // Unscaled delta keeps scrolling working while the game is paused, and the position is
            // clamped to the 0..1 range of ScrollRect.
            m_scrollRect.verticalNormalizedPosition = Mathf.Clamp01(m_scrollRect.verticalNormalizedPosition + Time.unscaledDeltaTime * delta * m_scrollSpeed);
        }

        private IEnumerator PopulateData()
        {
            yield return new WaitForSecondsRealtime(.5f);

            StatsExt statsExt = mOwner.GetExtension<StatsExt>();

            // Populate and sort enemies
            mKillHistory.AddRange(statsExt.KillHistory);
            mKillHistory.Sort();

            // Keep only unlocked relics
            mCurrentItems = Data as List<ItemData>;
            // Filters the list held in Data in place, keeping only unlocked relics, so that list
            // itself is changed.
            mCurrentItems.RemoveAll(element => (element.Hint & ItemData.ItemHint.Relic) == 0 || !element.IsUnlocked);

            // Populate and sort blueprints
            mBlueprintHistory.AddRange(statsExt.PickupHistory);
            // Keeps only blueprints that have been discovered but aren't unlocked yet.
            mBlueprintHistory.RemoveAll(element => !element.IsDiscovered || element.IsUnlocked);
            mBlueprintHistory.Sort();

            // Downsize if there are many entries
            int count = mKillHistory.Count + mCurrentItems.Count + mBlueprintHistory.Count;
            // For example, with the default threshold of 30, 12 kills, 8 relics and 10 blueprints
            // trigger the smaller cells.
            if (count >= m_rescaleThreshold)
            {
                m_enemyLayout.cellSize = m_rescaleSize;
                m_enemyLayout.spacing = m_rescaleSpacing;
                m_relicLayout.cellSize = m_rescaleSize;
                m_relicLayout.spacing = m_rescaleSpacing;
                m_blueprintLayout.cellSize = m_rescaleSize;
                m_blueprintLayout.spacing = m_rescaleSpacing;
            }

            // Yielding each IEnumerator runs it as a nested coroutine, so the three sections fill
            // one after another.
            yield return PopulateEnemies();
            yield return PopuplateRelics();
            yield return PopulateBlueprints();
        }

        private IEnumerator PopulateEnemies()
        {
            m_enemyLayout.gameObject.SetActive(true);
            // The empty-section placeholder shows only when there is nothing to list.
            m_noEnemies.SetActive(mKillHistory.Count == 0);

            yield return new WaitForSecondsRealtime(.1f);

            // Takes the first remaining enemy, adds a tile for it, then removes every entry with
            // the same guid and shows how many were removed. For example, two goblins and a rat
            // give a goblin tile counting 2 and a rat tile counting 1. The loop ends when the list
            // is empty.
            while (mKillHistory.Count > 0)
            {
                EntityData enemy = mKillHistory[0];

                var listItem = Instantiate(m_template, m_enemyLayout.transform, false);
                listItem.gameObject.SetActive(true);
                listItem.Initialize(enemy);

                yield return new WaitForSecondsRealtime(.05f);

                // RemoveAll returns the number removed, which includes the enemy itself, so each
                // count is at least 1.
                listItem.ShowCount(mKillHistory.RemoveAll(element => element.guid == enemy.guid));

                yield return new WaitForSecondsRealtime(.05f);
            }

            yield return new WaitForSecondsRealtime(.5f);
        }

        private IEnumerator PopuplateRelics()
        {
            m_relicLayout.gameObject.SetActive(true);
            m_noRelics.SetActive(mCurrentItems.Count == 0);

            yield return new WaitForSecondsRealtime(.1f);

            // Relics are not grouped; each one gets its own tile, 0.1s apart.
            foreach (var item in mCurrentItems)
            {
                var listItem = Instantiate(m_template, m_relicLayout.transform, false);
                listItem.gameObject.SetActive(true);
                listItem.Initialize(item);

                yield return new WaitForSecondsRealtime(.1f);
            }

            yield return new WaitForSecondsRealtime(.5f);
        }

        private IEnumerator PopulateBlueprints()
        {
            m_blueprintLayout.gameObject.SetActive(true);
            m_noBlueprints.SetActive(mBlueprintHistory.Count == 0);

            yield return new WaitForSecondsRealtime(.1f);

            while (mBlueprintHistory.Count > 0)
            {
                ItemData item = mBlueprintHistory[0];
                // Items are grouped by the blueprint they map to, so different items that share a
                // blueprint share one tile and count.
                BlueprintData bp = GameData.Instance.GetBlueprintData(item);

                var listItem = Instantiate(m_template, m_blueprintLayout.transform, false);
                listItem.gameObject.SetActive(true);
                listItem.Initialize(bp);

                yield return new WaitForSecondsRealtime(.05f);

                listItem.ShowCount(mBlueprintHistory.RemoveAll(element =>
                {
                    BlueprintData elem = GameData.Instance.GetBlueprintData(element);
                    return elem.guid == bp.guid;
                }));

                yield return new WaitForSecondsRealtime(.05f);
            }
        }
    }
}
