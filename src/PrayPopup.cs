/*
 * Shows an altar popup where the player spins a ring of entries and pays to take one: a penance
 * entry plus blessings drawn from a loot table. Initialize builds the ring from a PrayData seed
 * and count, animates it open and sets Ready once it has expanded. Update copies the selected
 * entry's name, cost, description and flavor into the text fields. SpinCW and SpinCCW rotate the
 * ring, and Pray debits the chosen entry's cost, stores it in Blessing and closes the popup.
 * Closing spins the ring back, collapses it and shuts down the entries.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Landetor
{
    public class PrayPopup : Popup
    {
        /// <summary>
        /// Input for Initialize: the seed for the blessing draw and how many draws to attempt.
        /// </summary>
        public class PrayData
        {
            public int seed;
            public int count;

            public PrayData(int seed, int count)
            {
                this.seed = seed;
                this.count = count;
            }
        }

        [SerializeField]
        private RadialLayoutGroup m_container;

        [SerializeField]
        private AltarListItem m_itemPrefab;

        [SerializeField]
        private LocalizedText m_nameText;

        [SerializeField]
        private LocalizedText m_costText;

        [SerializeField]
        private LocalizedText m_descriptionText;

        [SerializeField]
        private LocalizedText m_flavorText;

        [SerializeField]
        private ItemData m_penance;

        [SerializeField]
        private LootTableData m_blessingTable;

        [SerializeField]
        private float m_penanceCostIncrement = .5f;

        [SerializeField]
        private float m_penanceCostIncrementRogueMode = .2f;

        [FMODUnity.EventRef]
        [SerializeField]
        private string m_spinCWAudio;

        [FMODUnity.EventRef]
        [SerializeField]
        private string m_spinCCWAudio;

        /// <summary>
        /// Cost modifier keys: the penance entry gets this list, and each blessing entry gets
        /// kPrayerCostModifier.
        /// </summary>
        private readonly List<string> kPenanceCostModifier = new List<string>()
        {
            "penance"
        };

        private readonly List<string> kPrayerCostModifier = new List<string>()
        {
            "prayer"
        };

        private List<ItemData> mBlessings = new List<ItemData>();

        /// <summary>
        /// Set to true only when the opening radius tween completes.
        /// </summary>
        public bool Ready
        {
            get;
            private set;
        }

        /// <summary>
        /// Pray sets this to the bought entry's item just before closing.
        /// </summary>
        public ItemData Blessing
        {
            get;
            set;
        }

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            // Popups anchored more than 100 units below their origin get animator state 1.
            if (RectTransform.anchoredPosition.y < -100)
                Animator.SetInteger("state", 1);

            m_container.transform.DORotate(Vector3.forward * 360, .25f, RotateMode.FastBeyond360);
            // The end value is read here, before Radius is zeroed on the next line, so the ring
            // grows from 0 back to its configured radius over 0.25s while it spins.
            DOTween.To(() => m_container.Radius, x => m_container.Radius = x, m_container.Radius, .25f).OnComplete(() => Ready = true);
            m_container.Radius = 0;

            PrayData prayData = data as PrayData;
            // Each penance already taken raises its price: multiplier = 1 + count × increment. For
            // example, 3 penances at 0.5 give 2.5, or 1.6 with the Rogue increment of 0.2.
            int penanceCount = GameData.Instance.GetUpgradeValue(Upgrade.penance_count);
            float penanceCostIncrement = m_penanceCostIncrement;
            if (Game.Instance.Mode == Game.GameMode.Rogue)
                penanceCostIncrement = m_penanceCostIncrementRogueMode;

            // m_itemPrefab itself is set up as the penance entry, and the blessing entries below
            // are copies of it re-initialized with their own item.
            m_itemPrefab.Initialize(mPlayerID, m_penance, 1 + penanceCount * penanceCostIncrement, kPenanceCostModifier);

            // The scope selects the Blessing random state, and InitState seeds it from PrayData,
            // so the draws taken here follow from that seed.
            using (new Rand.Scope(Rand.StateType.Blessing))
            {
                UnityEngine.Random.InitState(prayData.seed);
                for (int i = 0; i < prayData.count; ++i)
                {
                    // Only items that can drop and aren't already chosen qualify, so no blessing
                    // repeats. A null result is skipped, which leaves fewer than count entries
                    // when the table runs out.
                    ItemData blessing = m_blessingTable.GetItem(item =>
                    {
                        ItemData.DropResult result;
                        return item.CanDrop(out result) && !mBlessings.Contains(item);
                    });

                    if (blessing != null)
                        mBlessings.Add(blessing);
                }
            }

            foreach (var blessing in mBlessings)
            {
                var item = Instantiate(m_itemPrefab, m_container.transform);
                item.Initialize(mPlayerID, blessing, 1, kPrayerCostModifier);
            }

            RegisterEvent(UIEvent.EventType.Closed, OnClosed);
        }

        protected override void Update()
        {
            base.Update();

            // The detail texts follow the ring's current selection only while Hint is empty.
            if (m_container.SelectedItem != null && string.IsNullOrEmpty(Hint))
            {
                AltarListItem item = m_container.SelectedItem.GetComponent<AltarListItem>();
                if (item != null)
                {
                    m_nameText.LocID = item.Blessing.DisplayName;
                    // The cost shown is the entry's alternate costs scaled by its multiplier, the
                    // same values Pray debits.
                    m_costText.Text = ResourceManager.ToString(item.Blessing.GetCosts(CostExt.CostType.Alternate), item.CostMultiplier, item.ModifierKeys, item.ModifierKeys);
                    m_descriptionText.LocID = item.Blessing.Description;
                    m_flavorText.LocID = item.Blessing.Flavor;
                }
            }
        }

        private void OnClosed(UIEvent uiEvent)
        {
            // Spins back one turn relative to the current angle and shrinks the radius to 0 as the
            // popup closes.
            m_container.transform.DORotate(Vector3.forward * -360, .25f, RotateMode.FastBeyond360).SetRelative();
            DOTween.To(() => m_container.Radius, x => m_container.Radius = x, 0, .25f);

            var items = m_container.GetComponentsInChildren<AltarListItem>();
            foreach (var item in items)
                item.Shutdown();
        }

        public void Pray()
        {
            AltarListItem item = m_container.SelectedItem.GetComponent<AltarListItem>();
            if (item != null)
            {
                SimulationPlayer player = Game.Instance.Simulation.GetPlayerByID(mPlayerID);
                // If the debit fails, nothing changes and the popup stays open.
                if (CostExt.Debit(player.Avatar, mOwner, item.Blessing.GetCosts(CostExt.CostType.Alternate), false, item.CostMultiplier, item.ModifierKeys))
                {
                    Blessing = item.Blessing;
                    Close(ConfirmHint);
                }
            }
        }

        public void SpinCW()
        {
            // Spin requests are ignored while the ring is still rotating, so presses don't stack
            // and the sound plays only for accepted spins.
            if (!DOTween.IsTweening(m_container.transform))
            {
                FMODUnity.RuntimeManager.PlayOneShot(m_spinCWAudio);
                m_container.SpinCW();
            }
        }

        public void SpinCCW()
        {
            if (!DOTween.IsTweening(m_container.transform))
            {
                FMODUnity.RuntimeManager.PlayOneShot(m_spinCCWAudio);
                m_container.SpinCCW();
            }
        }
    }
}
