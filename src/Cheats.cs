/*
 * Implements a toggleable debug panel that lists game data as clickable entries and drives cheats
 * against the running simulation. Awake hides the list templates and caches dynamic entity
 * prefabs, and Start subscribes to room-change and zone-load events and fills the zone dropdown.
 * Tabs and the search box rebuild one shared grid from template clones, and the tooltip and click
 * handlers branch on the clicked entry's data type to explain drop failures, spawn items or
 * enemies, or flip achievements. Update returns early while the content object is hidden, and
 * otherwise mirrors avatar state such as invulnerability, modifiers and the frame count into text.
 * Zone loads go through a coroutine that reads an optional seed from the input field, and the
 * load-end event then rebuilds the minimap and seed display.
 */
using BehaviorDesigner.Runtime;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    /// <summary>
    /// A Popup whose serialized fields are wired in the inspector; the public methods are the
    /// targets of the panel's buttons and list-item callbacks.
    /// </summary>
    public class Cheats : Popup
    {
        #region "Inspector"

        /// <summary>
        /// Rewired action id polled on the system player every frame, even while the panel is
        /// hidden, so it can both open and close the panel. The attribute limits the inspector
        /// choices to ids in RewiredConsts.Action.
        /// </summary>
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        [SerializeField] private int m_toggleAction = 57;
        /// <summary>
        /// Templates stay inactive in the scene, since Awake hides them, and are cloned once per
        /// list entry; each clone is activated right after it is instantiated.
        /// </summary>
        [SerializeField] private CheatListItem m_cheatListItemTemplate = null;
        [SerializeField] private AchievementListItem m_achievementListItemTemplate = null;
        [SerializeField] private StatListItem m_statListItemTemplate = null;
        /// <summary>
        /// Parent grid for all list entries. TabSelected resets its cell size on every call: 64x64
        /// by default and 224x64 for the stats tab.
        /// </summary>
        [SerializeField] private GridLayoutGroup m_itemList = null;
        /// <summary>
        /// Options hold zone asset names in GameData.Instance.Zones order. This lets the selected
        /// index be used directly as a Zones index, and lets OnZoneLoadEnd find the loaded zone by
        /// name.
        /// </summary>
        [SerializeField] private UIDropdown m_zoneDropdown = null;
        /// <summary>
        /// Its SelectedButton is passed back into TabSelected when the search text is cleared,
        /// which restores the current tab's contents.
        /// </summary>
        [SerializeField] private UIButtonGroup m_buttonGroup = null;
        /// <summary>
        /// Optional seed typed by the user. LoadZoneCoroutine parses it, and OnZoneLoadEnd empties
        /// it after every load.
        /// </summary>
        [SerializeField] private TMP_InputField m_seedInput = null;
        [SerializeField] private TextMeshProUGUI m_errorText;
        [SerializeField] private TextMeshProUGUI m_zoneNameText;
        [SerializeField] private TextMeshProUGUI m_encounterNameText;
        [SerializeField] private TextMeshProUGUI m_seedText;
        [SerializeField] private LocalizedText m_frameCountText;
        [SerializeField] private LocalizedText m_tooltipText;
        /// <summary>
        /// Cell and door prefabs are instantiated once per room into the two containers below; both
        /// are cleared on each zone load.
        /// </summary>
        [SerializeField] private MiniMapCell m_cellPrefab;
        [SerializeField] private MiniMapDoors m_doorsPrefab;
        [SerializeField] private Transform m_cellContainer;
        [SerializeField] private Transform m_doorContainer;
        /// <summary>
        /// Visibility gate for the whole panel. Update skips all work while it is inactive, and
        /// Toggle flips it.
        /// </summary>
        [SerializeField] private GameObject m_content = null;
        [SerializeField] private UIButton m_invulnerableToggle;
        [SerializeField] private UIButton m_damageToggle;
        [SerializeField] private TextMeshProUGUI m_modiferText;
        [SerializeField] private TextMeshProUGUI m_resourceModifierText;
        [SerializeField] private TextMeshProUGUI m_demonText;
        /// <summary>
        /// Fixed target zones used by LoadDungeon and LoadCaverns after they set up each avatar.
        /// </summary>
        [SerializeField] private ZoneData m_dungeonZone = null;
        [SerializeField] private ZoneData m_cavernsZone = null;

        /// <summary>
        /// Scratch buffer reused by LoseStatus, DisableStatus and EnableStatus. It is filled by
        /// InventoryExt.GetItems and then shuffled in place. Because it is static, every instance
        /// of this class shares it.
        /// </summary>
        private static List<ItemData> sItems = new List<ItemData>();

        #endregion

        /// <summary>
        /// Index into GameData.Instance.Zones, set only by the dropdown listener. It starts at 0,
        /// so LoadZone targets the first zone until OnZoneChanged reports a different value.
        /// </summary>
        private int mZoneIndex;
        /// <summary>
        /// Every Entity under the Resources path Entities/Dynamic, loaded once in Awake.
        /// FindEnemyPrefab scans this array to resolve enemy data into a spawnable prefab.
        /// </summary>
        private Entity[] mEntityPrefabs;

        /// <summary>
        /// Runs before Start, so the templates are already hidden and the prefab cache is filled
        /// before any tab can be populated or any enemy spawned.
        /// </summary>
        private void Awake()
        {
            // Deactivates the templates so they never appear as live entries; every clone made
            // from them must be reactivated explicitly.
            m_cheatListItemTemplate.gameObject.SetActive(false);
            m_achievementListItemTemplate.gameObject.SetActive(false);
            m_statListItemTemplate.gameObject.SetActive(false);
            // The panel starts closed. Until Toggle opens it, Update only watches for the toggle
            // action.
            m_content.SetActive(false);
            mEntityPrefabs = Resources.LoadAll<Entity>("Entities/Dynamic");

            // Points the parent canvas at the HUD camera. This requires Game.Instance.Hud to exist
            // by the time this object wakes.
            Canvas canvas = GetComponentInParent<Canvas>();
            canvas.worldCamera = Game.Instance.Hud.HudCamera;
        }

        private void Start()
        {
            // Registration happens only here and is never undone in this class. The two handlers
            // keep the encounter label, the seed text and the minimap current.
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.RoomChanged, OnRoomChanged);
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadEnd, OnZoneLoadEnd);
            // Fills the dropdown before any handled zone-load event, so OnZoneLoadEnd can match
            // the loaded zone's name against these options.
            PopulateZones(GameData.Instance.Zones);
        }

        protected override void Update()
        {
            // The toggle check comes before the visibility gate; placed after it, the action could
            // never open a hidden panel.
            if (ReInput.players.SystemPlayer.GetButtonDown(m_toggleAction))
            {
                Toggle();
            }

            if(m_content.activeSelf == false)
            {
                return;
            }

            // The flags and strings are rebuilt from scratch each frame. isInvulnerable becomes
            // true if any avatar is invulnerable, and isDamaging is assigned from each avatar's
            // CheatDamageMelee check in turn.
            bool isDamaging = false;
            bool isInvulnerable = false;
            string modifierText = string.Empty;
            string resourceModifierText = string.Empty;
            foreach (SimulationPlayer player in Game.Instance.Simulation.Players)
            {
                // Players whose Avatar is null add nothing to the flags or text.
                if (player.Avatar != null)
                {
                    HealthExt health = player.Avatar.GetExtension<HealthExt>();
                    if (health.Invulnerable)
                    {
                        isInvulnerable = true;
                    }

                    // BoostDamage adds and removes this exact modifier id, so its presence is what
                    // marks the damage cheat as on.
                    isDamaging = player.Avatar.HasModifier("CheatDamageMelee");

                    // Modifiers is a dictionary of modifier lists keyed by int. Every modifier in
                    // every list contributes one line, using its ToString.
                    foreach (KeyValuePair<int, List<Modifier>> kvp in player.Avatar.Modifiers)
                    {
                        foreach (Modifier modifier in kvp.Value)
                        {
                            modifierText += string.Format("{0}\n", modifier.ToString());
                        }
                    }

                    InventoryExt inventory = player.Avatar.GetExtension<InventoryExt>();
                    // The avatar's resource modifiers are listed one per line in the same way as
                    // the stat modifiers above.
                    foreach (ResourceManager.ResourceModifier resourceModifier in inventory.ResourceModifiers)
                    {
                        resourceModifierText += string.Format("{0}\n", resourceModifier.ToString());
                    }
                }
            }

            // The toggle buttons reflect the live state rather than their own click history, so
            // changes made elsewhere also show here.
            m_invulnerableToggle.Selected = isInvulnerable;
            m_damageToggle.Selected = isDamaging;
            m_frameCountText.Text = Game.Instance.Simulation.FrameCount.ToString();
            m_modiferText.text = modifierText;
            m_resourceModifierText.text = resourceModifierText;
            // Shows the current demon upgrade value, which MaxDemon sets to 100.
            m_demonText.text = string.Format("Demon:\n{0}", GameData.Instance.GetUpgradeValue(Upgrade.demon));
        }

        /// <summary>
        /// Empties the shared grid before a tab or search fills it again, so entries never pile up
        /// across tabs.
        /// </summary>
        private void Clear()
        {
            m_itemList.transform.ClearChildren();
        }

        /// <summary>
        /// Dispatches on the button's UserData string; an unrecognised value leaves the grid empty.
        /// The cell size is reset first so the wider stats layout does not carry over to other
        /// tabs.
        /// </summary>
        public void TabSelected(UIButton button)
        {
            Clear();
            m_itemList.cellSize = new Vector2(64.0f, 64.0f);
            switch (button.UserData)
			{
				case "items":
                    // Several collections can feed one tab; their entries are appended in call
                    // order.
                    Populate(GameData.Instance.ItemCollection);
                    Populate(GameData.Instance.ResourceItemCollection);
					break;
                
				case "relics":
                    Populate(GameData.Instance.RelicCollection);
					break;
                
				case "misc":
                    Populate(GameData.Instance.PotionCollection);
                    Populate(GameData.Instance.CurseCollection);
                    Populate(GameData.Instance.BlessingCollection);
                    Populate(GameData.Instance.FamiliarCollection);
                    Populate(GameData.Instance.MiscCollection);
                    Populate(GameData.Instance.ArtifactCollection);
                    Populate(GameData.Instance.CrownCollection);
                    Populate(GameData.Instance.MiscUpgrades);
					break;
                
				case "enemies":
                    // Enemy data is loaded from Resources each time this tab opens. Click later
                    // resolves each entry to a prefab through FindEnemyPrefab.
                    Populate(Resources.LoadAll<DataObject>("Data/EntityData/Enemies"));
					break;
                
				case "achievements":
                    PopulateAchievements();
                    break;

                case "stats":
                    // Stat entries use a wider cell than the 64x64 default set above.
                    m_itemList.cellSize = new Vector2(224.0f, 64.0f);
                    PopulateStats();
                    break;
            }
        }

        /// <summary>
        /// Adds one cloned cheat entry per data object, in enumeration order.
        /// </summary>
        private void Populate(IEnumerable<DataObject> dataObjects)
        {
            foreach(DataObject data in dataObjects)
            {
                CreateButton(data);
            }
        }

        /// <summary>
        /// Case-insensitive substring match on either the asset name or the localized display name.
        /// For example, the search "Gem" is lowered to "gem" and keeps any item whose asset name or
        /// translated name contains "gem". Every entry is enumerated as ItemData.
        /// </summary>
        private void PopulateFromSearch(IEnumerable<DataObject> dataObjects, string search)
        {
            string lowerSearch = search.ToLower();
            foreach (ItemData data in dataObjects)
            {
                string name = data.name.ToLower();
                string displayName = Localizer.instance.GetLocString(data.DisplayName).ToLower();
                
                if(name.Contains(lowerSearch) || displayName.Contains(lowerSearch))
                {
                    CreateButton(data);
                }
            }
        }

        /// <summary>
        /// Achievement entries use their own template. Passing false to Instantiate keeps the
        /// template's local layout values under the grid.
        /// </summary>
        private void PopulateAchievements()
        {
            foreach (AchievementData data in Game.Instance.AchievementManager.Achievements)
            {
                AchievementListItem item = Instantiate<AchievementListItem>(m_achievementListItemTemplate, m_itemList.transform, false);
                item.gameObject.SetActive(true);
                item.Initialize(data);
            }
        }

        /// <summary>
        /// Same pattern as PopulateAchievements, using the stat template and StatsManager.Stats.
        /// </summary>
        private void PopulateStats()
        {
            foreach (StatData data in Game.Instance.StatsManager.Stats)
            {
                StatListItem item = Instantiate<StatListItem>(m_statListItemTemplate, m_itemList.transform, false);
                item.gameObject.SetActive(true);
                item.Initialize(data);
            }
        }

        /// <summary>
        /// Option text is the zone asset name, not a localized name, because OnZoneLoadEnd compares
        /// against Zone.Data.name. The listener is added here, and Start calls this method only
        /// once.
        /// </summary>
        private void PopulateZones(List<ZoneData> zones)
        {
            List<UIDropdown.Option> options = new List<UIDropdown.Option>();
             foreach (ZoneData zone in zones)
             {
                  options.Add(new UIDropdown.Option(){text = zone.name});
             }

            m_zoneDropdown.Options = options;
            m_zoneDropdown.OnValueChanged.AddListener(OnZoneChanged);
        }

        /// <summary>
        /// Linear scan that compares each cached prefab's Data against the given data by equality.
        /// It returns null when nothing matches, and Click then spawns nothing.
        /// </summary>
        private Entity FindEnemyPrefab(EntityData data)
        {
            foreach (Entity e in mEntityPrefabs)
            {
                if (e.Data == data)
				{
                    return e;
				}
            }
            return null;
        }

        /// <summary>
        /// Clones the cheat template into the grid and passes it the data. Click and SetTooltip
        /// later read that data back through UIListItem.Data.
        /// </summary>
        private void CreateButton(DataObject data)
        {
            CheatListItem item = Instantiate<CheatListItem>(m_cheatListItemTemplate, m_itemList.transform);
            item.gameObject.SetActive(true);
            item.Initialize(data);
        }

        private void OnRoomChanged(SimulationEvent simEvent)
        {
            // Only the encounter label is refreshed on room change; the minimap is rebuilt on zone
            // load instead.
            SimulationEvent.RoomChanged roomChangedEvent = simEvent as SimulationEvent.RoomChanged;
            m_encounterNameText.text = roomChangedEvent.Room.Encounter.name;
        }

        private void OnZoneLoadEnd(SimulationEvent simEvent)
        {
            SimulationEvent.ZoneLoadEnd zoneLoadEndEvent = simEvent as SimulationEvent.ZoneLoadEnd;
            // Selects the first option whose text equals the loaded zone's asset name. If no
            // option matches, the previous selection stays.
            for (int i = 0; i < m_zoneDropdown.Options.Count; i++)
            {
                if (m_zoneDropdown.Options[i].text == zoneLoadEndEvent.Zone.Data.name)
                {
                    m_zoneDropdown.SelectedIndex = i;
                    break;
                }
            }

            m_zoneNameText.text = Localizer.instance.GetLocString(zoneLoadEndEvent.Zone.Data.DisplayName);
            // Shows the master seed with the zone seed in parentheses; for example, master 1234
            // and zone 5678 display as "1234 (5678)".
            m_seedText.text = string.Format("{0} ({1})", Game.Instance.Simulation.MasterSeed, Game.Instance.Simulation.ZoneSeed);
            // Clearing the field means the next LoadZone picks a fresh random seed unless the user
            // types a new one.
            m_seedInput.text = string.Empty;

            // The minimap is rebuilt from nothing for each zone, so no cells or doors from the
            // previous zone remain.
            m_cellContainer.ClearChildren();
            m_doorContainer.ClearChildren();

            foreach (Room room in zoneLoadEndEvent.Zone.Rooms)
            {
                MiniMapCell cell = Instantiate<MiniMapCell>(m_cellPrefab, m_cellContainer);
                // Each room grid step is 36 local units; a room at (2, -1) sits at (72, -36, 0).
                // The doors object uses the same position and receives the cell it belongs to.
                cell.transform.localPosition = new Vector3(room.Position.x * 36.0f, room.Position.y * 36.0f, 0.0f);
                cell.Initialize(room);

                MiniMapDoors doors = Instantiate<MiniMapDoors>(m_doorsPrefab, m_doorContainer);
                doors.transform.localPosition = new Vector3(room.Position.x * 36.0f, room.Position.y * 36.0f, 0.0f);
                doors.Initialize(room, cell);
            }
        }

        /// <summary>
        /// Waits 0.2 seconds of scaled time, then loads the zone entering upward. If the text fails
        /// to parse, the out value is 0, so empty or invalid text and "0" all fall back to
        /// Rand.NewSeed; "42" makes the master seed 42.
        /// </summary>
        private IEnumerator LoadZoneCoroutine(ZoneData zone)
        {
            yield return new WaitForSeconds(0.2f);

            int seed = 0;
            int.TryParse(m_seedInput.text, out seed);
            
            Direction direction = Direction.Up;
            Game.Instance.Simulation.MasterSeed = (seed != 0) ? seed : Rand.NewSeed;
            Game.Instance.Simulation.LoadZone(zone, direction);
        }

        /// <summary>
        /// Branches on the entry's data type: ItemData spawns near player 0, EntityData spawns
        /// inside the current room, and AchievementData flips completion. Holding Left Control
        /// spawns ten copies instead of one.
        /// </summary>
        public void Click(UIListItem target)
        {
            ItemData actualData = target.Data as ItemData;
            if (actualData != null)
            {
                Entity prefab = null;
                // An unlocked item spawns its own template. A discovered but locked item is only
                // unlocked on this click, with no spawn. Any other item spawns the blueprint
                // template.
                if (actualData.IsUnlocked == true)
                {
                    prefab = GameData.Instance.GetItemTemplate(actualData);
                }
                else if (actualData.IsDiscovered == true)
                {
                    GameData.Instance.Unlock(actualData);
                }
                else
                {
                    prefab = GameData.Instance.BlueprintTemplate;
                }

                if (prefab != null)
                {
                    int count = Input.GetKey(KeyCode.LeftControl) ? 10 : 1;
                    for(int i = 0; i < count; ++i)
                    {
                        // The scope is created around each single spawn and disposed after it, so
                        // actualData applies to that one spawned entity and its launch.
                        using(new ItemExt.ItemDataScope(actualData))
						{
                            // Spawns 3 units to the right of player 0's avatar, regardless of how
                            // many players there are.
                            Vector3 spawnPoint = Game.Instance.Simulation.Players[0].Avatar.Position + Vector3.right*3.0f;
                            Entity item = Game.Instance.Simulation.SpawnEntity(prefab, spawnPoint, Quaternion.identity);
                            MoverExt mover = item.GetExtension<MoverExt>();
                            // Entities with a MoverExt are raised one unit and launched to a
                            // nearby walkable point. Without a mover they stay at the spawn point.
                            if (mover != null)
                            {
                                item.transform.position += Vector3.up;

                                Vector2 circlePoint = Rand.InsideUnitCircle.normalized;
                                // Direction comes from a normalized random point on the unit
                                // circle. The x offset is scaled by 2 to 6 and the z offset by 2
                                // to 4; for example, (0.6, 0.8) with scales 5 and 3 gives a local
                                // offset of (3, 0, 2.4).
                                Vector3 destination = new Vector3(circlePoint.x * Rand.Range(2.0f, 6.0f), 0.0f, circlePoint.y * Rand.Range(2.0f, 4.0f));
						        // The offset is turned into world space from the item's transform
						        // and snapped to the nearest walkable position for the item's
						        // agent type, then reused as the launch target.
						        spawnPoint = Simulation.GetNearestWalkablePosition(item.transform.LocalToWorldPoint(destination), item.AgentTypeID);

                                mover.Launch(spawnPoint, Rand.Range(4, 5), 75.0f);
                            }
						}
                    }
                }
            }
            else
            {
                EntityData enemyData = target.Data as EntityData;
                if (enemyData != null)
                {
                    Entity prefab = FindEnemyPrefab(target.Data as EntityData);
                    if (prefab != null)
                    {
                        int count = Input.GetKey(KeyCode.LeftControl) ? 10 : 1;
                        for(int i = 0; i < count; ++i)
                        {
                            // Each copy gets its own random position in the current room, chosen
                            // for the prefab's agent type.
                            Vector3 spawnPoint = Game.Instance.Simulation.Zone.CurrentRoom.GetRandomPosition(true, prefab.AgentTypeID);
                            Game.Instance.Simulation.SpawnEntity(prefab, spawnPoint, Quaternion.identity);
                        }
                    }
                }
                else
                {
                    AchievementData achievementData = target.Data as AchievementData;
                    if(achievementData != null)
                    {
                        // Flips completion, so clicking the same achievement twice restores its
                        // original state.
                        Game.Instance.AchievementManager.SetCompleted(achievementData, !achievementData.Completed);
                    }
                }
            }
        }

        /// <summary>
        /// Items show their localized name plus the reason CanDrop fails; when CanDrop succeeds,
        /// the error line stays empty. A Locked result is explained through CanDiscover: if
        /// discovery is possible the text is just "is locked", and otherwise the discover reason is
        /// shown. Enemies show a localized name, while achievements set DisplayName as raw text.
        /// </summary>
        public void SetTooltip(UIListItem target)
        {
            if (target.Data is ItemData)
			{
                ItemData data = target.Data as ItemData;
                m_tooltipText.LocID = data.DisplayName;
                m_errorText.text = string.Empty;
                ItemData.DropResult rsult;
                if (data.CanDrop(out rsult) == false)
				{
                    if (rsult == ItemData.DropResult.Locked)
                    {
                        ItemData.DiscoverResult discoverResult;
                        if (data.CanDiscover(out discoverResult) == false)
                        {
                            if (discoverResult == ItemData.DiscoverResult.AlreadyDiscovered)
                            {
                                m_errorText.text = string.Format("{0} is already discovered!", data.name);
                            }
                            else if (discoverResult == ItemData.DiscoverResult.LimitReached)
                            {
                                m_errorText.text = string.Format("{0} has reached its discover limit!", data.name);
                            }
                            else if (discoverResult == ItemData.DiscoverResult.RequirementsNotMet)
                            {
                                m_errorText.text = string.Format("{0} has not met its discover requirements!", data.name);
                            }
                        }
                        else
                        {
                            m_errorText.text = string.Format("{0} is locked!", data.name);
                        }
                    }
                    else if (rsult == ItemData.DropResult.LimitReached)
                    {
                        m_errorText.text = string.Format("{0} has reached its drop limit!", data.name);
                    }
                    else if (rsult == ItemData.DropResult.RequirementsNotMet)
                    {
                        m_errorText.text = string.Format("{0} has not met its drop requirements!", data.name);
                    }
                    else if (rsult == ItemData.DropResult.Blacklisted)
                    {
                        m_errorText.text = string.Format("{0} has been blacklisted!", data.name);
                    }
                }
            }
            else if (target.Data is EntityData)
			{
                EntityData data = target.Data as EntityData;
                m_tooltipText.LocID = data.DisplayName;
            }
            else if(target.Data is AchievementData)
            {
                AchievementData data = target.Data as AchievementData;
                m_tooltipText.Text = data.DisplayName;
            }
        }

        /// <summary>
        /// Called when the pointer leaves an entry, so neither the name nor a stale error message
        /// stays on screen.
        /// </summary>
        public void ClearTooltip()
        {
            m_tooltipText.Text = string.Empty;
            m_errorText.text = string.Empty;
        }

        /// <summary>
        /// Clears the stats manager and then the achievement manager.
        /// </summary>
        public void ClearStatsAndAchievements()
        {
            Game.Instance.StatsManager.Clear();
            Game.Instance.AchievementManager.Clear();
        }

        /// <summary>
        /// Dropdown listener; only stores the index and does not load anything until LoadZone is
        /// called.
        /// </summary>
        private void OnZoneChanged(int index)
        {
            mZoneIndex = index;
        }

        /// <summary>
        /// Non-empty text searches every item collection the item, relic and misc tabs show, but
        /// not enemies, achievements or stats. Empty text rebuilds whichever tab is currently
        /// selected.
        /// </summary>
        public void ItemSearchChanged(string search)
        {
            if(string.IsNullOrEmpty(search) == false)
            {
                Clear();
                m_itemList.cellSize = new Vector2(64.0f, 64.0f);
                PopulateFromSearch(GameData.Instance.ItemCollection, search);
                PopulateFromSearch(GameData.Instance.ResourceItemCollection, search);
                PopulateFromSearch(GameData.Instance.RelicCollection, search);
                PopulateFromSearch(GameData.Instance.PotionCollection, search);
                PopulateFromSearch(GameData.Instance.CurseCollection, search);
                PopulateFromSearch(GameData.Instance.BlessingCollection, search);
                PopulateFromSearch(GameData.Instance.FamiliarCollection, search);
                PopulateFromSearch(GameData.Instance.MiscCollection, search);
                PopulateFromSearch(GameData.Instance.ArtifactCollection, search);
                PopulateFromSearch(GameData.Instance.CrownCollection, search);
                PopulateFromSearch(GameData.Instance.MiscUpgrades, search);
            }
            else
            {
                TabSelected(m_buttonGroup.SelectedButton);
            }
        }

        /// <summary>
        /// Pushes this panel's InputContext for player 0 unless it is already the active one, so
        /// repeated focus events do not stack it. Toggle removes it when the panel closes.
        /// </summary>
        public void ItemSearchFocus()
        {
            InputContext context = GetComponent<InputContext>();
            if (Game.Instance.InputSystem.GetActiveContext(0) != context)
			{
                Game.Instance.InputSystem.AddContext(0, context);
			}
        }

        public void LoadZone()
        {
            // Uses the dropdown-chosen index; the coroutine then applies the typed seed or a
            // random one.
            StartCoroutine(LoadZoneCoroutine(GameData.Instance.Zones[mZoneIndex]));
        }

        /// <summary>
        /// Loads immediately, with no delay and without changing the master seed. Nothing happens
        /// when the current zone has no next zone.
        /// </summary>
        public void LoadNextZone()
        {
            ZoneData zoneData = Game.Instance.Simulation.Zone.Data.NextZone;
            if(zoneData != null)
            {
                Game.Instance.Simulation.LoadZone(zoneData, Direction.Up);
            }
        }

        /// <summary>
        /// Increments othermine_count, then walks CrownCollection in order, keeping the last crown
        /// whose UserData does not exceed the new level and stopping at the first that does. With
        /// UserData values 1, 2, 3 and level 2, the crown with 2 is chosen. Its pickup behavior
        /// then runs on avatar 0.
        /// </summary>
        public void NextCrown()
        {
            GameData.Instance.IncrementUpgradeValue(Upgrade.othermine_count);
            int level = GameData.Instance.GetUpgradeValue(Upgrade.othermine_count);
            Debug.Log("Equipping crown " + level);

            ItemData crown = null;
            foreach(ItemData item in GameData.Instance.CrownCollection)
            {
                if(item.UserData > level)
                {
                    break;
                }

                crown = item;
            }

            Entity player = Game.Instance.Simulation.Avatars[0];
            Game.Instance.BehaviorTreeRunner.Run(crown.PickedUpBehavior, player, player);
        }

        /// <summary>
        /// Shuffling makes the choice random. The first relic, curse, blessing or potion whose
        /// status effect or equipment is successfully removed ends the loop, so at most one is lost
        /// per call.
        /// </summary>
        public void LoseStatus()
        {
            Entity player = Game.Instance.Simulation.Avatars[0];
            HealthExt health = player.GetExtension<HealthExt>();
            InventoryExt inventory = player.GetExtension<InventoryExt>();

            InventoryExt.GetItems(player, sItems);
            sItems.Shuffle();
            foreach(ItemData item in sItems)
            {
                if((item.Hint & ItemData.ItemHint.Relic) != 0 
                    || (item.Hint & ItemData.ItemHint.Curse) != 0
                    || (item.Hint & ItemData.ItemHint.Blessing) != 0
                    || (item.Hint & ItemData.ItemHint.Potion) != 0)
                {
                    // The status effect is tried before the equipment. If removing it fails, the
                    // same item can still be removed as equipment.
                    StatusEffectExt statusEffect = health.GetStatusEffect(item);
                    if(statusEffect != null)
                    {
                        Entity inventoryEntity;
                        if(health.RemoveStatusEffect(statusEffect.Entity, true, true, out inventoryEntity))
                        {
                            break;
                        }
                    }

                    EquipmentExt equipment = inventory.GetEquipment(item);
                    if(equipment != null)
                    {
                        Entity equipmentEntity;
                        if(inventory.RemoveEquipment(equipment.Entity, true, out equipmentEntity) == true)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same random pick as LoseStatus, but potions are excluded and the entity is disabled
        /// instead of removed. The loop stops at the first Disable that returns true.
        /// </summary>
        public void DisableStatus()
        {
            Entity player = Game.Instance.Simulation.Avatars[0];
            HealthExt health = player.GetExtension<HealthExt>();
            InventoryExt inventory = player.GetExtension<InventoryExt>();
            
            InventoryExt.GetItems(player, sItems);
            sItems.Shuffle();
            foreach(ItemData item in sItems)
            {
                if((item.Hint & ItemData.ItemHint.Relic) != 0 
                    || (item.Hint & ItemData.ItemHint.Curse) != 0
                    || (item.Hint & ItemData.ItemHint.Blessing) != 0)
                {
                    StatusEffectExt statusEffect = health.GetStatusEffect(item);
                    if(statusEffect != null)
                    {
                        if (statusEffect.Entity.Disable())
                        {
                            break;
                        }
                    }

                    EquipmentExt equipment = inventory.GetEquipment(item);
                    if (equipment != null)
                    {
                        if (equipment.Entity.Disable())
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of DisableStatus: the first relic, curse or blessing entity whose Enable returns
        /// true ends the loop.
        /// </summary>
        public void EnableStatus()
        {
            Entity player = Game.Instance.Simulation.Avatars[0];
            HealthExt health = player.GetExtension<HealthExt>();
            InventoryExt inventory = player.GetExtension<InventoryExt>();
            
            InventoryExt.GetItems(player, sItems);
            sItems.Shuffle();

            foreach(ItemData item in sItems)
            {
                if((item.Hint & ItemData.ItemHint.Relic) != 0 
                    || (item.Hint & ItemData.ItemHint.Curse) != 0
                    || (item.Hint & ItemData.ItemHint.Blessing) != 0)
                {
                    StatusEffectExt statusEffect = health.GetStatusEffect(item);
                    if(statusEffect != null)
                    {
                        if (statusEffect.Entity.Enable())
                        {
                            break;
                        }
                    }

                    EquipmentExt equipment = inventory.GetEquipment(item);
                    if (equipment != null)
                    {
                        if (equipment.Entity.Enable())
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flips the HUD alpha between 1 and 0; an in-between value such as 0.3 becomes 0.7.
        /// </summary>
        public void ToggleHUD()
        {
            Game.Instance.Hud.CanvasGroup.alpha = 1.0f - Game.Instance.Hud.CanvasGroup.alpha;
        }

        /// <summary>
        /// Unlocks and then discovers every item in GameData.Instance.Items except those carrying
        /// the Artifact hint.
        /// </summary>
        public void UnlockAll()
        {
            foreach (ItemData item in GameData.Instance.Items)
            {
                if ((item.Hint & ItemData.ItemHint.Artifact) == 0)
                {
                    GameData.Instance.Unlock(item);
                    GameData.Instance.Discover(item);
                }
            }
        }

        /// <summary>
        /// Adds 9999999 XP to the inventory of every occupied pet slot. Avatars without a pet owner
        /// extension and pets without an inventory are skipped.
        /// </summary>
        public void MaxPetLevel()
        {
            Entity player = Game.Instance.Simulation.Avatars[0];
            PetOwnerExt pets = player.GetExtension<PetOwnerExt>();
            if (pets != null)
            {
                foreach(PetOwnerExt.PetSlot pet in pets.PetSlots)
                {
                    if(pet.pet != null)
                    {
                        InventoryExt inventory = pet.pet.GetExtension<InventoryExt>();
                        if(inventory != null)
                        {
                            inventory.ChangeResource(GameData.Instance.XPResource, 9999999);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Putting the copied master seed into the seed field before LoadZone loads a zone with
        /// that same master seed.
        /// </summary>
        public void CopySeed()
        {
            GUIUtility.systemCopyBuffer = Game.Instance.Simulation.MasterSeed.ToString();
        }

        /// <summary>
        /// Each player's replay controller records on its own; SaveReplay saves them in the same
        /// player order.
        /// </summary>
        public void BeginRecordingReplay()
        {
            foreach(SimulationPlayer player in Game.Instance.Simulation.Players)
            {
                player.ReplayController.BeginRecording();
            }
        }

        public void SaveReplay()
        {
            foreach(SimulationPlayer player in Game.Instance.Simulation.Players)
            {
                player.ReplayController.Save();
            }
        }

        public void Toggle()
        {
            // Mouse maps are disabled while the panel is visible and re-enabled when it hides, so
            // clicks on the panel are not also read as gameplay input.
            m_content.SetActive(!m_content.activeSelf);
            foreach(SimulationPlayer player in Game.Instance.Simulation.Players)
            {
                foreach(ControllerMap map in player.Input.controllers.maps.GetAllMaps(ControllerType.Mouse))
                {
                    map.enabled = !m_content.activeSelf;
                }
            }

            // Only on close: removes the context that ItemSearchFocus pushed, so typing no longer
            // goes to the search box.
            if(m_content.activeSelf == false)
            {
                InputContext context = GetComponent<InputContext>();
                Game.Instance.InputSystem.RemoveContext(0, context);
            }
        }

        public void OpenDoors()
        {
            Game.Instance.Simulation.Zone.CurrentRoom.OpenDoors();
        }

        public void CloseDoors()
        {
            Game.Instance.Simulation.Zone.CurrentRoom.CloseDoors();
        }

        public void KillEnemies()
        {
            // Each Team2 entity with health takes -999999999 HP, with avatar 0 as both sources.
            // The loop reads Team2.Count again on every iteration.
            for(int j = 0; j < Game.Instance.Simulation.Team2.Count; ++j)
            {
                Entity entity = Game.Instance.Simulation.Team2[j];
                HealthExt health = entity.GetExtension<HealthExt>();
                if (health != null)
                {
                    Entity avatar = Game.Instance.Simulation.Avatars[0];
                    int delta;
                    health.ChangeHP(avatar, avatar, HealthExt.DamageType.Physical, true, -999999999, out delta);
                }
            }
        }

        /// <summary>
        /// Deals 100 damage to every avatar, with each avatar recorded as the source of its own
        /// damage.
        /// </summary>
        public void DamagePlayer()
        {
            for(int j = 0; j < Game.Instance.Simulation.Avatars.Count; ++j)
            {
                Entity entity = Game.Instance.Simulation.Avatars[j];
                HealthExt health = entity.GetExtension<HealthExt>();
                if (health != null)
                {
                    int delta;
                    health.ChangeHP(entity, entity, HealthExt.DamageType.Physical, true, -100, out delta);
                }
            }
        }

        public void Crash()
        {
            Game.Instance.Crash();
        }

        /// <summary>
        /// Flips each avatar's flag independently, so avatars whose states differ stay different.
        /// Update shows the toggle as on while any avatar is invulnerable.
        /// </summary>
        public void SetInvulnerable()
        {
            foreach(SimulationPlayer player in Game.Instance.Simulation.Players)
            {
                if (player.Avatar != null)
                {
                    HealthExt health = player.Avatar.GetExtension<HealthExt>();
                    if (health != null)
                    {
                        health.Invulnerable = !health.Invulnerable;
                    }
                }
            }
        }

        /// <summary>
        /// The presence of CheatDamageMelee decides the direction of the toggle; both cheat
        /// modifiers are then added or removed together.
        /// </summary>
        public void BoostDamage()
        {
            foreach (SimulationPlayer player in Game.Instance.Simulation.Players)
            {
                if (player.Avatar != null)
                {
                    HealthExt health = player.Avatar.GetExtension<HealthExt>();
                    if (health != null)
                    {
                        if(player.Avatar.HasModifier("CheatDamageMelee"))
						{
                            player.Avatar.RemoveModifier("CheatDamageMelee");
                            player.Avatar.RemoveModifier("CheatDamageThrow");
                        }
                        else
						{
                            // Assign modifiers set the values outright rather than adding to them:
                            // damageCategory1 becomes 1000 and damageCategory3 becomes 500 on
                            // DamageExt.
                            player.Avatar.AddModifier(new Modifier() 
                                {id = "CheatDamageMelee", typeName = typeof(DamageExt).FullName, memberName = "damageCategory1", operatorName = Modifier.Assign.name, floatAmount = 1000.0f});
                            player.Avatar.AddModifier(new Modifier() 
                                {id = "CheatDamageThrow", typeName = typeof(DamageExt).FullName, memberName = "damageCategory3", operatorName = Modifier.Assign.name, floatAmount = 500.0f});
						}
                    }
                }
            }
        }

        public void GetRich()
        {
            foreach (SimulationPlayer player in Game.Instance.Simulation.Players)
            {
                if (player.Avatar != null)
                {
                    InventoryExt inventory = player.Avatar.GetExtension<InventoryExt>();
                    if (inventory != null)
                    {
                        // Adds 10000 of each of gold, keys, bombs and thorium to every avatar that
                        // has an inventory.
                        inventory.ChangeResource(GameData.Instance.GoldResource, 10000);
                        inventory.ChangeResource(GameData.Instance.KeyResource, 10000);
                        inventory.ChangeResource(GameData.Instance.BombResource, 10000);
                        inventory.ChangeResource(GameData.Instance.ThoriumResource, 10000);
                    }
                }
            }
        }

        public void MaxDemon()
        {
            // Writes 100 to the global demon upgrade, which Update displays in the demon text.
            GameData.Instance.SetUpgradeValue(Upgrade.demon, 100);
        }

        /// <summary>
        /// Builds a dungeon-ready character for every player with an avatar, then loads the dungeon
        /// zone through the seeded coroutine. Upgrade values live in shared GameData, so each
        /// player pass writes them again. Modifiers stack on whatever the avatar already has: 5
        /// pickaxe levels add 20 to damage categories 1 and 2, 5 gloves add 15 to category 3, 2
        /// counterweights add 2 throw range, 5 bomb levels add 50 to category 4, and 5 tunics add
        /// 100 MaxHP.
        /// </summary>
        public void LoadDungeon()
        {
            for (int i = 0; i < Game.Instance.Simulation.PlayerCount; ++i)
			{
                SimulationPlayer player = Game.Instance.Simulation.GetPlayerByIndex(i);
                if(player.Avatar != null)
                {
                    GameData.Instance.SetUpgradeValue(Upgrade.tome_unlocked, 1);

                    GameData.Instance.SetUpgradeValue(Upgrade.pickaxe_upgrade, 5);
                    // The loop bound is read back from GameData after being set, so the number of
                    // added modifiers matches the stored level.
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.pickaxe_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory1", Modifier.Increment, 4.0f));
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory2", Modifier.Increment, 4.0f));
                    }
                    GameData.Instance.SetUpgradeValue(Upgrade.glove_upgrade, 5);
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.glove_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory3", Modifier.Increment, 3.0f));
                    }
                    GameData.Instance.SetUpgradeValue(Upgrade.counterweight_upgrade, 2);
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.counterweight_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("ThrowRange", Modifier.Increment, 1.0f));
                    }
                    GameData.Instance.SetUpgradeValue(Upgrade.bomb_upgrade, 5);
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.bomb_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory4", Modifier.Increment, 10.0f));
                    }
                    GameData.Instance.SetUpgradeValue(Upgrade.tunic_upgrade, 5);
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.tunic_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<HealthExt>("MaxHP", Modifier.Increment, 20.0f));
                    }

                    InventoryExt inventory = player.Avatar.GetExtension<InventoryExt>();
                    // Random inclusive amounts of gold, bombs and keys.
                    inventory.ChangeResource(GameData.Instance.GoldResource, Rand.RangeInclusive(400, 600));
                    inventory.ChangeResource(GameData.Instance.BombResource, Rand.RangeInclusive(2, 10));
                    inventory.ChangeResource(GameData.Instance.KeyResource, Rand.RangeInclusive(2, 6));

                    // Runs the pickup behavior of random items from each collection, as if they
                    // had been picked up: 2 potions, 5 relics, 5 blessings and 2 curses.
                    for (int j = 0; j < 2; ++j)
                    {
                        ItemData item = GameData.Instance.PotionCollection.RandomElement as ItemData;
                        Game.Instance.BehaviorTreeRunner.Run(item.PickedUpBehavior, player.Avatar, player.Avatar);
                    }
                    for (int j = 0; j < 5; ++j)
                    {
                        ItemData item = GameData.Instance.RelicCollection.RandomElement as ItemData;
                        Game.Instance.BehaviorTreeRunner.Run(item.PickedUpBehavior, player.Avatar, player.Avatar);
                    }
                    for (int j = 0; j < 5; ++j)
                    {
                        ItemData item = GameData.Instance.BlessingCollection.RandomElement as ItemData;
                        Game.Instance.BehaviorTreeRunner.Run(item.PickedUpBehavior, player.Avatar, player.Avatar);
                    }
                    for (int j = 0; j < 2; ++j)
                    {
                        ItemData item = GameData.Instance.CurseCollection.RandomElement as ItemData;
                        Game.Instance.BehaviorTreeRunner.Run(item.PickedUpBehavior, player.Avatar, player.Avatar);
                    }
                }
			}
            // Started after every avatar is set up; the zone itself loads 0.2 seconds later.
            StartCoroutine(LoadZoneCoroutine(m_dungeonZone));
        }

        /// <summary>
        /// Same setup as LoadDungeon with larger values, then loads the caverns zone. 12 pickaxe
        /// levels add 48 to damage categories 1 and 2, 12 gloves add 36 to category 3, 4
        /// counterweights add 4 throw range, 10 bomb levels add 100 to category 4, and 12 tunics
        /// add 240 MaxHP.
        /// </summary>
        public void LoadCaverns()
        {
            for (int i = 0; i < Game.Instance.Simulation.PlayerCount; ++i)
			{
                SimulationPlayer player = Game.Instance.Simulation.GetPlayerByIndex(i);
                if(player.Avatar != null)
                {
                    GameData.Instance.SetUpgradeValue(Upgrade.tome_unlocked, 1);

                    GameData.Instance.SetUpgradeValue(Upgrade.pickaxe_upgrade, 12);
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.pickaxe_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory1", Modifier.Increment, 4.0f));
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory2", Modifier.Increment, 4.0f));
                    }
                    GameData.Instance.SetUpgradeValue(Upgrade.glove_upgrade, 12);
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.glove_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory3", Modifier.Increment, 3.0f));
                    }
                    GameData.Instance.SetUpgradeValue(Upgrade.counterweight_upgrade, 4);
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.counterweight_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("ThrowRange", Modifier.Increment, 1.0f));
                    }
                    GameData.Instance.SetUpgradeValue(Upgrade.bomb_upgrade, 10);
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.bomb_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory4", Modifier.Increment, 10.0f));
                    }
                    GameData.Instance.SetUpgradeValue(Upgrade.tunic_upgrade, 12);
                    for (int j = 0; j < GameData.Instance.GetUpgradeValue(Upgrade.tunic_upgrade); ++j)
                    {
                        player.Avatar.AddModifier(Modifier.Create<HealthExt>("MaxHP", Modifier.Increment, 20.0f));
                    }

                    InventoryExt inventory = player.Avatar.GetExtension<InventoryExt>();
                    // Gold ranges from 10000 to 12000, and bombs and keys each from 8 to 12, all
                    // inclusive.
                    inventory.ChangeResource(GameData.Instance.GoldResource, Rand.RangeInclusive(10000, 12000));
                    inventory.ChangeResource(GameData.Instance.BombResource, Rand.RangeInclusive(8, 12));
                    inventory.ChangeResource(GameData.Instance.KeyResource, Rand.RangeInclusive(8, 12));

                    // Pickup behaviors from random items: 1 potion, 12 relics, 8 blessings and 3
                    // curses.
                    for (int j = 0; j < 1; ++j)
                    {
                        ItemData item = GameData.Instance.PotionCollection.RandomElement as ItemData;
                        Game.Instance.BehaviorTreeRunner.Run(item.PickedUpBehavior, player.Avatar, player.Avatar);
                    }
                    for (int j = 0; j < 12; ++j)
                    {
                        ItemData item = GameData.Instance.RelicCollection.RandomElement as ItemData;
                        Game.Instance.BehaviorTreeRunner.Run(item.PickedUpBehavior, player.Avatar, player.Avatar);
                    }
                    for (int j = 0; j < 8; ++j)
                    {
                        ItemData item = GameData.Instance.BlessingCollection.RandomElement as ItemData;
                        Game.Instance.BehaviorTreeRunner.Run(item.PickedUpBehavior, player.Avatar, player.Avatar);
                    }
                    for (int j = 0; j < 3; ++j)
                    {
                        ItemData item = GameData.Instance.CurseCollection.RandomElement as ItemData;
                        Game.Instance.BehaviorTreeRunner.Run(item.PickedUpBehavior, player.Avatar, player.Avatar);
                    }
                }
			}
            StartCoroutine(LoadZoneCoroutine(m_cavernsZone));
        }
    }
}
