/*
 * Holds the game's authored definition data (item, upgrade, enemy and resource collections,
 * templates, tiers and palettes) and the player's persistent state: one config file plus three
 * save-slot files under Unity's persistent data path. SetInstance stores the shared instance and
 * runs Setup. Setup builds the file paths, merges the item and upgrade collections into flat
 * lists, reads the config JSON, and reads every slot through RefreshSaveData. Initialize then
 * rebuilds the default unlocked and discovered lists and takes a backup. Load picks the active
 * slot, and most getters and setters read or write either that slot or the config object. Until
 * Load runs, the active slot is a shared empty placeholder. Upgrade values come from the active
 * slot first and fall back to the definitions in m_upgrades, clamped by the definition's range.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Serialized inspector fields near the top hold the definitions; the private fields at the
	/// bottom hold runtime state that is rebuilt from disk and not stored in the asset.
	/// </summary>
	public class GameData : DataObject
	{
		/// <summary>
		/// Stamped into the config's version after a config file is read; a file that reads back as
		/// version 4 also has its graphics quality reset.
		/// </summary>
		private const int kVersion = 5;
		/// <summary>
		/// Assigned only by SetInstance, so Instance returns null until that has run.
		/// </summary>
		private static GameData sInstance;

		// Public Methods
		public static GameData Instance
		{
			get
			{
				return sInstance;
			}
		}

		/// <summary>
		/// Setup fills this from ten collections in a fixed order; GetItemData and the other guid
		/// lookups return the first match, so a guid repeated across collections resolves to the
		/// earlier collection.
		/// </summary>
		public List<ItemData> Items { get; private set; } = new List<ItemData>();
		/// <summary>
		/// Setup fills this from the seven upgrade collections, and Initialize marks every entry
		/// unlocked by default.
		/// </summary>
		public List<ItemData> UpgradeItems { get; private set; } = new List<ItemData>();

        /// <summary>
        /// Setup runs straight away and touches the collection fields and the config and save
        /// files, so the serialized data must be in place before this call.
        /// </summary>
        public static void SetInstance(GameData instance)
        {
            sInstance = instance;
            sInstance.Setup();
        }
        /// <summary>
        /// Upgrade definitions, each holding the default value, clamp range and lifetime.
        /// FindUpgrade appends an unclamped entry with value 0 for any unknown key, so this list
        /// can grow at runtime.
        /// </summary>
        [SerializeField]
        private List<UpgradeData> m_upgrades;
        [SerializeField]
        private List<string> m_costModifierKeys;
        [SerializeField]
        private List<string> m_scratchPadKeys;

        /// <summary>
        /// Setup merges ten of these collections into Items; the pc, enemy, npc and resource
        /// collections stay separate and are searched directly or only exposed.
        /// </summary>
        [Header("Collections")]
        [SerializeField]
        private DataObjectCollection m_miscCollection;
        [SerializeField]
        private DataObjectCollection m_itemCollection;
        [SerializeField]
        private DataObjectCollection m_potionCollection;
        [SerializeField]
        private DataObjectCollection m_familiarCollection;
        [SerializeField]
		private DataObjectCollection m_relicCollection;
		/// <summary>
		/// Searched by GetPCData.
		/// </summary>
		[SerializeField]
		private DataObjectCollection m_pcCollection;
		/// <summary>
		/// Searched by GetEnemyData.
		/// </summary>
		[SerializeField]
        private DataObjectCollection m_enemyCollection;
        [SerializeField]
        private DataObjectCollection m_curseCollection;
        [SerializeField]
        private DataObjectCollection m_blessingCollection;
		/// <summary>
		/// Entries here are in Items, and Initialize also adds every one of them to the default
		/// unlocked list, whatever their IsDefault flag.
		/// </summary>
		[SerializeField]
		private DataObjectCollection m_resourceItemCollection;
		[SerializeField]
        private DataObjectCollection m_npcCollection;
        [SerializeField]
        private DataObjectCollection m_resourceCollection;
        [SerializeField]
		private DataObjectCollection m_artifactCollection;
		[SerializeField]
		private DataObjectCollection m_crownCollection;

        /// <summary>
        /// Merged into UpgradeItems by Setup and scanned one by one by HasHubUpgrades.
        /// </summary>
        [Header("Upgrades")]
        [SerializeField]
        private DataObjectCollection m_weaponUpgrades;
        [SerializeField]
        private DataObjectCollection m_tunicUpgrades;
        [SerializeField]
        private DataObjectCollection m_gloveUpgrades;
        [SerializeField]
        private DataObjectCollection m_sackUpgrades;
        [SerializeField]
        private DataObjectCollection m_rangeUpgrades;
        [SerializeField]
        private DataObjectCollection m_bombUpgrades;
        [SerializeField]
        private DataObjectCollection m_miscUpgrades;

        /// <summary>
        /// AutoSave reads the player's counts of these resources, and of m_xpResource from each
        /// familiar's inventory.
        /// </summary>
        [Header("Resources")]
        [ResourceRef]
        [SerializeField]
        private ResourceData m_keyResource;
        [ResourceRef]
        [SerializeField]
		private ResourceData m_bombResource;
		[ResourceRef]
		[SerializeField]
		private ResourceData m_goldResource;
		[ResourceRef]
		[SerializeField]
		private ResourceData m_thoriumResource;
		[ResourceRef]
		[SerializeField]
		private ResourceData m_netherResource;
		[ResourceRef]
		[SerializeField]
		private ResourceData m_xpResource;

		/// <summary>
		/// GetRemainingBlueprintCount counts the loot entries of m_blueprintTable that are not yet
		/// discovered.
		/// </summary>
		[Header("Blueprints")]
		[SerializeField]
		private Entity m_blueprintTemplate;
		[SerializeField]
		private LootTableData m_blueprintTable;

		[Header("Status Effects")]
		[SerializeField]
		private StatusEffectExt m_drinkDuration;

		[Header("Misc")]
		[Range(0, 1)]
		[SerializeField]
		private float m_damageVariance;
		/// <summary>
		/// GetRogueModeHP returns the hp of the first tier whose hpTier matches, else 0.
		/// </summary>
		[SerializeField]
		private List<EnemyData.HPTierData> m_hpTiers;
		/// <summary>
		/// GetRogueModeDamage returns the damage of the first matching tier, else 0.
		/// </summary>
		[SerializeField]
		private List<EnemyData.DamageTierData> m_damageTiers;
		[EnumFlags]
		[SerializeField]
        private List<EnemyData.EnemyType> m_enemyCombos;
        [SerializeField]
        private Entity m_defaultZonePrefab;
        /// <summary>
        /// CheckSpawnCondition uses the first entry per spawnable; a spawnable with no entry
        /// passes.
        /// </summary>
        [SerializeField]
        private UnlockData m_spawnConditions;
        [SerializeField]
        private Sprite m_defaultHaloSprite;
        [SerializeField]
        private Entity m_dropCurseTemplate;
        [SerializeField]
        private Entity m_dropBlessingTemplate;
        [SerializeField]
		private Entity m_dropRelicTemplate;
		[SerializeField]
		private Entity m_itemMissileTemplate;
        /// <summary>
        /// ValidateSaveData removes this item's guid from each slot's unlocked list whenever slots
        /// are reloaded, so an unlock of it does not carry over through RefreshSaveData.
        /// </summary>
        [SerializeField]
        private ItemData m_netherUnlockItem;
        /// <summary>
        /// GetRandomDeathFlavor picks from this list and returns the invalid id when it is empty.
        /// </summary>
        [SerializeField]
        private List<LocID> m_deathFlavor;
		/// <summary>
		/// This list and the ones after it up to the palettes are replaced by LoadAssets from
		/// Resources, so inspector values here are overwritten once LoadAssets runs.
		/// </summary>
		[SerializeField]
		private List<ZoneData> m_zones;
		[SerializeField]
		private List<SlotData> m_slots;
		[SerializeField]
		private List<LogEntryData> m_logEntries;
		[SerializeField]
		private List<GridData> m_gridData;
		[SerializeField]
		private List<LootTableData> m_lootTables;
		[SerializeField]
		private List<BlueprintData> m_blueprints;
        [SerializeField]
        private List<DataObjectCollection> m_collections;
        [SerializeField]
        private List<ItemExt> m_itemTemplates;
        [SerializeField]
        private List<EquipmentExt> m_equipments;
        [SerializeField]
        private List<StatusEffectExt> m_statusEffects;
        [SerializeField]
        private List<AbilityExt> m_abilities;
        [SerializeField]
        private List<PetExt> m_familiars;
        /// <summary>
        /// GetRandomPeonColor draws one index from each of the three palette lists and packs the
        /// three into an int.
        /// </summary>
        [SerializeField]
        private List<Texture2D> m_eyePalettes;
        [SerializeField]
        private List<Texture2D> m_skinPalettes;
        [SerializeField]
        private List<Texture2D> m_tunicPalettes;

        /// <summary>
        /// Serves both as a definition in m_upgrades and as a per-slot entry. Slot entries keep
        /// only key and value across saves, so their clamp, min, max and lifetime are the
        /// constructor defaults.
        /// </summary>
        [Serializable]
        public class UpgradeData
        {
            /// <summary>
            /// ResetUpgrades removes, from the active slot, every entry whose definition has the
            /// lifetime given.
            /// </summary>
            public enum Lifetime
            {
                Never,
                GameOver,
                GameOverStory,
                Quit,
                Auto
            }

            public Lifetime lifetime;
            public string key = string.Empty;
            public int value;
            public bool clamp;
            public int min;
            /// <summary>
            /// Used only when clamp is true; the range then becomes min..max inclusive through
            /// Mathf.Clamp.
            /// </summary>
            public int max = 100;

	        public UpgradeData()
	        {
	        }

	        /// <summary>
	        /// Used for slot entries; it leaves lifetime at Never, clamp false, min 0 and max 100.
	        /// </summary>
	        public UpgradeData(string key, int value)
	        {
		        this.key = key;
		        this.value = value;
	        }
        }

        /// <summary>
        /// Asset that wraps a list of UpgradeData; Elements returns the stored list itself, so
        /// changes through it change the asset's list.
        /// </summary>
        [Serializable]
        public class UpgradeDataCollection : ScriptableObject
        {
            public List<UpgradeData> Elements
            {
                get
                {
                    return m_elements;
                }
            }

            [SerializeField]
            private List<UpgradeData> m_elements = new List<UpgradeData>();
        }

        /// <summary>
        /// One spawnable paired with its requirement list; CheckSpawnCondition finds these through
        /// m_spawnConditions.
        /// </summary>
        [Serializable]
        public class SpawnCondition
        {
            public Spawnable spawnable;
            public List<Requirement> requirements;

	        public bool Check()
	        {
		        return Requirement.CheckAll(requirements);
	        }
        }

        /// <summary>
        /// These return the stored lists themselves, not copies.
        /// </summary>
        public List<UpgradeData> Upgrades { get { return m_upgrades; } }
        public List<string> CostModifierKeys { get { return m_costModifierKeys; } }
        public List<string> ScratchPadKeys { get { return m_scratchPadKeys; } }
        /// <summary>
        /// These paths are null until Setup combines them with the persistent data path.
        /// </summary>
        public string ConfigFileName { get; private set; }
		public string SavePath { get; private set; }
		public string BackupPath { get; private set; }
		public string DeletedSavePath { get; private set; }
		public string BadSavePath { get; private set; }
		/// <summary>
		/// Config-backed properties only change the in-memory ConfigData; nothing reaches disk
		/// until Save writes the config file.
		/// </summary>
		public int Language { get { return mConfigData.language; } }
		public string NewsDate { get { return mConfigData.newsDate; } }
		public string EmailAddress { get { return mConfigData.emailAddress; } }
		public List<string> Blacklisted { get { return mConfigData.blacklisted; } }
		public int GraphicsQuality { get { return mConfigData.graphicsQuality; } set { mConfigData.graphicsQuality = value; } }
		public float Volume { get { return mConfigData.volume; } set { mConfigData.volume = value; } }
		public float MusicVolume { get { return mConfigData.musicVolume; } set { mConfigData.musicVolume = value; } }
		public float SfxVolume { get { return mConfigData.sfxVolume; } set { mConfigData.sfxVolume = value; } }
		public float Brightness { get { return mConfigData.brightness; } set { mConfigData.brightness = value; } }
		public float Contrast { get { return mConfigData.contrast; } set { mConfigData.contrast = value; } }
		public float Gamma { get { return mConfigData.gamma; } set { mConfigData.gamma = value; } }
		public float Opacity { get { return mConfigData.opacity; } set { mConfigData.opacity = value; } }
		public float Deadzone { get { return mConfigData.deadzone; } set { mConfigData.deadzone = value; } }
		public bool ConfineCursor { get { return mConfigData.confineCursor; } set { mConfigData.confineCursor = value; } }
		public bool ScreenShake { get { return mConfigData.screenShake; } set { mConfigData.screenShake = value; } }
		public bool ControllerRumble { get { return mConfigData.controllerRumble; } set { mConfigData.controllerRumble = value; } }
		public bool FullHealthPickup { get { return mConfigData.fullHealthPickup; } set { mConfigData.fullHealthPickup = value; } }
		public bool MouseAim { get { return mConfigData.mouseAim; } set { mConfigData.mouseAim = value; } }
		public bool ShowEnemyHP { get { return mConfigData.showEnemyHP; } set { mConfigData.showEnemyHP = value; } }
		public bool AutohideMinimap { get { return mConfigData.autohideMinimap; } set { mConfigData.autohideMinimap = value; } }
		public bool Timer { get { return mConfigData.timer; } set { mConfigData.timer = value; } }
		public bool AutoswapPotion { get { return mConfigData.autoswapPotion; } set { mConfigData.autoswapPotion = value; } }
		public bool SpeedBoots { get { return mConfigData.speedBoots; } set { mConfigData.speedBoots = value; } }
		public bool MinimapExpanded { get { return mConfigData.minimapExpanded; } set { mConfigData.minimapExpanded = value; } }
		public bool SeenEAMessage { get { return mConfigData.seenEAMessage; } set { mConfigData.seenEAMessage = value; } }
		/// <summary>
		/// These read mActiveSaveData, which is the shared kDefaultSave until Load runs, so before
		/// then they return that placeholder's values.
		/// </summary>
		public SaveData ActiveSaveData { get { return mActiveSaveData; } }
		public string SaveGUID { get { return mActiveSaveData.guid; } }
		public string PeonName { get { return mActiveSaveData.peonName; } }
		public int PeonColor { get { return mActiveSaveData.peonColor; } }
		public string PeonID { get { return mActiveSaveData.peonID; } }
		public string Familiar { get { return mActiveSaveData.familiar; } }
		public string AltarItemID { get { return mActiveSaveData.altarItemID; } }
		/// <summary>
		/// These return the active slot's own lists, so adding to them changes the slot directly.
		/// </summary>
		public List<string> Unlocked { get { return mActiveSaveData.unlocked; } }
		public List<string> Discovered { get { return mActiveSaveData.discovered; } }
		public List<string> LogEntries { get { return mActiveSaveData.logEntries; } }
		/// <summary>
		/// Filled by LoadAssets; before that they hold the inspector values.
		/// </summary>
		public List<ZoneData> Zones { get { return m_zones; } }
		public List<SlotData> Slots { get { return m_slots; } }
		public List<LogEntryData> AllLogEntries { get { return m_logEntries; } }
		public List<GridData> GridData { get { return m_gridData; } }
		public List<LootTableData> LootTables { get { return m_lootTables; } }
		public List<BlueprintData> Blueprints { get { return m_blueprints; } }
        public List<DataObjectCollection> Collections { get { return m_collections; } }
        public List<ItemExt> ItemTemplates { get { return m_itemTemplates; } }
        public List<EquipmentExt> Equipments { get { return m_equipments; } }
        public List<StatusEffectExt> StatusEffects { get { return m_statusEffects; } }
        public List<AbilityExt> Abilities { get { return m_abilities; } }
        public List<PetExt> Familiars { get { return m_familiars; } }
        public List<Texture2D> EyePalettes { get { return m_eyePalettes; } }
        public List<Texture2D> SkinPalettes { get { return m_skinPalettes; } }
        public List<Texture2D> TunicPalettes { get { return m_tunicPalettes; } }
        public DataObjectCollection MiscCollection { get { return m_miscCollection; } }
        public DataObjectCollection ItemCollection { get { return m_itemCollection; } }
        public DataObjectCollection PotionCollection { get { return m_potionCollection; } }
        public DataObjectCollection FamiliarCollection { get { return m_familiarCollection; } }
        public DataObjectCollection RelicCollection { get { return m_relicCollection; } }
        public DataObjectCollection PCCollection { get { return m_pcCollection; } }
        public DataObjectCollection EnemyCollection { get { return m_enemyCollection; } }
        public DataObjectCollection CurseCollection { get { return m_curseCollection; } }
        public DataObjectCollection BlessingCollection { get { return m_blessingCollection; } }
		public DataObjectCollection ResourceItemCollection { get { return m_resourceItemCollection; } }
		public DataObjectCollection NPCCollection { get { return m_npcCollection; } }
		public DataObjectCollection ResourceCollection { get { return m_resourceCollection; } }
		public DataObjectCollection ArtifactCollection { get { return m_artifactCollection; } }
		public DataObjectCollection CrownCollection { get { return m_crownCollection; } }
		public DataObjectCollection WeaponUpgrades { get { return m_weaponUpgrades; } }
		public DataObjectCollection TunicUpgrades { get { return m_tunicUpgrades; } }
		public DataObjectCollection GloveUpgrades { get { return m_gloveUpgrades; } }
		public DataObjectCollection SackUpgrades { get { return m_sackUpgrades; } }
		public DataObjectCollection RangeUpgrades { get { return m_rangeUpgrades; } }
		public DataObjectCollection BombUpgrades { get { return m_bombUpgrades; } }
		public DataObjectCollection MiscUpgrades { get { return m_miscUpgrades; } }
		public ResourceData KeyResource { get { return m_keyResource; } }
		public ResourceData BombResource { get { return m_bombResource; } }
		public ResourceData GoldResource { get { return m_goldResource; } }
		public ResourceData ThoriumResource { get { return m_thoriumResource; } }
		public ResourceData NetherResource { get { return m_netherResource; } }
		public ResourceData XPResource { get { return m_xpResource; } }
		public Entity BlueprintTemplate { get { return m_blueprintTemplate; } }
		public LootTableData BlueprintTable { get { return m_blueprintTable; } }
		public StatusEffectExt DrinkDuration { get { return m_drinkDuration; } }
		public float DamageVariance { get { return m_damageVariance; } }
		public List<EnemyData.EnemyType> EnemyCombos { get { return m_enemyCombos; } }
		public Entity DefaultZonePrefab { get { return m_defaultZonePrefab; } }
		public Sprite DefaultHaloSprite { get { return m_defaultHaloSprite; } }
		public Entity DropCurseTemplate { get { return m_dropCurseTemplate; } }
		public Entity DropBlessingTemplate { get { return m_dropBlessingTemplate; } }
		public Entity DropRelicTemplate { get { return m_dropRelicTemplate; } }
		public Entity ItemMissileTemplate { get { return m_itemMissileTemplate; } }

		/// <summary>
		/// Loads every asset of each type under the given Resources folder, including subfolders,
		/// and replaces the serialized lists. Only grid data is sorted, by asset name with
		/// string.CompareTo, so its order follows names rather than load order.
		/// </summary>
		public void LoadAssets()
		{
			m_zones = Resources.LoadAll<ZoneData>("Data/ZoneData").ToList();
			m_slots = Resources.LoadAll<SlotData>("Data/SlotData").ToList();
			m_logEntries = Resources.LoadAll<LogEntryData>("Data/LogEntryData").ToList();
			m_gridData = Resources.LoadAll<GridData>("Data/GridData").ToList();
			m_gridData.Sort((GridData a, GridData b) => { return a.name.CompareTo(b.name); });
			m_lootTables = Resources.LoadAll<LootTableData>("Data/LootTableData").ToList();
			m_blueprints = Resources.LoadAll<BlueprintData>("Data/BlueprintData").ToList();
            // Loads every DataObjectCollection anywhere under Data, so this list can include the
            // collections assigned to the named fields above.
            m_collections = Resources.LoadAll<DataObjectCollection>("Data").ToList();
            m_itemTemplates = Resources.LoadAll<ItemExt>("Entities/Items/Templates/Basic").ToList();
            m_equipments = Resources.LoadAll<EquipmentExt>("Entities/Equipment").ToList();
            m_statusEffects = Resources.LoadAll<StatusEffectExt>("StatusEffects").ToList();
            m_abilities = Resources.LoadAll<AbilityExt>("Entities/Abilities").ToList();
            m_familiars = Resources.LoadAll<PetExt>("Entities/Familiars").ToList();
            m_eyePalettes = Resources.LoadAll<Texture2D>("Palettes/Eye").ToList();
            m_skinPalettes = Resources.LoadAll<Texture2D>("Palettes/Skin").ToList();
            m_tunicPalettes = Resources.LoadAll<Texture2D>("Palettes/Tunic").ToList();
           
        }

		// Private Methods
		private void Setup()
		{
			ConfigFileName = Path.Combine(Application.persistentDataPath, "Config.json");
			SavePath = Path.Combine(Application.persistentDataPath, "Saves");
			BackupPath = Path.Combine(Application.persistentDataPath, "Backup");
			DeletedSavePath = Path.Combine(Application.persistentDataPath, "DeletedSaves");
			BadSavePath = Path.Combine(Application.persistentDataPath, "BadSaves");

            // Clearing first keeps a second SetInstance call from adding every entry twice.
            Items.Clear();
            m_miscCollection.CopyTo(Items);
            m_itemCollection.CopyTo(Items);
            m_potionCollection.CopyTo(Items);
            m_familiarCollection.CopyTo(Items);
            m_relicCollection.CopyTo(Items);
            m_curseCollection.CopyTo(Items);
            m_blessingCollection.CopyTo(Items);
            m_resourceItemCollection.CopyTo(Items);
            m_artifactCollection.CopyTo(Items);
            m_crownCollection.CopyTo(Items);
            UpgradeItems.Clear();
            m_weaponUpgrades.CopyTo(UpgradeItems);
            m_tunicUpgrades.CopyTo(UpgradeItems);
            m_gloveUpgrades.CopyTo(UpgradeItems);
            m_sackUpgrades.CopyTo(UpgradeItems);
            m_rangeUpgrades.CopyTo(UpgradeItems);
            m_bombUpgrades.CopyTo(UpgradeItems);
            m_miscUpgrades.CopyTo(UpgradeItems);

            // Starting from defaults means a missing or unreadable file still leaves a usable
            // config, and the ?? keeps those defaults when FromJson returns null.
            mConfigData = new ConfigData();
            if (File.Exists(ConfigFileName))
            {
                try
                {
                    using (TextReader reader = File.OpenText(ConfigFileName))
                    {
                        mConfigData = JsonUtility.FromJson<ConfigData>(reader.ReadToEnd()) ?? mConfigData;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogFormat("Failed to load {0}", ConfigFileName);
                    Debug.LogError(e.Message);
                }

				// A file that reads back as version 4 gets graphicsQuality reset to
				// kDefaultQuality (-1). The version is then stamped 5, but only in memory until
				// Save writes the file.
				if (mConfigData.version == 4)
				{
					mConfigData.graphicsQuality = ConfigData.kDefaultQuality;
				}

				mConfigData.version = kVersion;
            }

            // Needs SavePath, which is set above.
            RefreshSaveData();
        }

        /// <summary>
        /// Rebuilds the default lists from the item flags and resets the per-item drop and discover
        /// counters. Call it after Setup, since it reads Items and UpgradeItems, and it ends by
        /// taking a backup.
        /// </summary>
        public void Initialize()
        {
            mDefaultUnlocked.Clear();
            mDefaultDiscovered.Clear();
            foreach (ItemData element in Items)
            {
                element.DropCount = 0;
                element.DiscoverCount = 0;

                if (element.IsDefault)
                {
                    mDefaultUnlocked.Add(element.guid);
                }

                if (element.IsDefaultDiscovered)
                {
                    mDefaultDiscovered.Add(element.guid);
                }
            }

            // Resource items go into the default unlocked list regardless of IsDefault, so one
            // flagged IsDefault appears there twice.
            foreach (DataObject element in m_resourceItemCollection)
            {
                mDefaultUnlocked.Add(element.guid);
            }

            // Upgrade items are always default-unlocked; only their discovery depends on the flag.
            foreach (ItemData element in UpgradeItems)
            {
                mDefaultUnlocked.Add(element.guid);

                if (element.IsDefaultDiscovered)
                {
                    mDefaultDiscovered.Add(element.guid);
                }
            }

            Backup();
        }

        /// <summary>
        /// Save writes only the config; in this class, slot files are written by SaveData.Save from
        /// AutoSave and ClearAutoSave. The backup copies whatever slot files are on disk.
        /// </summary>
        public void Shutdown()
        {
            Save();
            Backup();
        }

        /// <summary>
        /// A slot counts as valid when its file exists on disk, so this is true as soon as any
        /// Save{n}.json exists.
        /// </summary>
        public bool HasValidSaveData()
        {
            foreach(SaveData element in mSaveDatas)
            {
                if(element.IsValid)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Valid indexes are 0 to 2, matching the size of mSaveDatas.
        /// </summary>
        public SaveData GetSaveData(int index)
        {
            return mSaveDatas[index];
        }

        /// <summary>
        /// Re-reads the three slot files into new SaveData objects. mActiveSaveData still points at
        /// the old object if a slot was loaded, so Load must run again to see the refreshed one.
        /// </summary>
        public void RefreshSaveData()
        {
            Directory.CreateDirectory(SavePath);
            for (int index = 0; index < mSaveDatas.Length; ++index)
            {
                // Each slot starts as an empty record with a fresh guid, which is kept when the
                // file is missing or fails to read.
                SaveData saveData = new SaveData { guid = GUID.get() };
                string fileName = Path.Combine(SavePath, string.Format("Save{0}.json", index));
                try
                {
                    if (File.Exists(fileName))
                    {
                        using (TextReader reader = File.OpenText(fileName))
                        {
                            saveData = JsonUtility.FromJson<SaveData>(reader.ReadToEnd()) ?? saveData;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);

                    try
                    {
                        Directory.CreateDirectory(BadSavePath);
                        string badFilename = Path.Combine(BadSavePath, string.Format("{0}.json", GUID.get()));
                        File.Move(fileName, badFilename);
                        Debug.LogErrorFormat("Bad save detected, moving to {0}", badFilename);
                    }
                    catch(Exception badE)
                    {
                        Debug.LogError(badE.Message);
                    }
                }

                // filename is not serialized, so it is set here after parsing; IsValid relies on
                // it.
                saveData.filename = fileName;
                // Rebuilds Upgrades from upgradeString. This call sits outside the try, so a
                // malformed string throws out of RefreshSaveData.
                saveData.Initialize();
                ValidateSaveData(saveData);
                mSaveDatas[index] = saveData;
            }
        }

        /// <summary>
        /// Repairs stored upgrade values after they are loaded. Each stored value is first clamped
        /// by its definition; keys without a definition get one added by FindUpgrade with value 0
        /// and no clamp.
        /// </summary>
        private void ValidateSaveData(SaveData saveData)
        {
            // Gotta fixup values saved after an upgrade value is written into the save.

            // Clamp all of the stored save values.
            foreach(UpgradeData upgrade in saveData.Upgrades)
            {
                UpgradeData gameDataUpgrade = FindUpgrade(upgrade.key);
                upgrade.value = gameDataUpgrade.clamp ? Mathf.Clamp(upgrade.value, gameDataUpgrade.min, gameDataUpgrade.max) : upgrade.value;
            }

            UpgradeData upgradeData;
            UpgradeData discount;

            // If dibble discount > 2.
            if (saveData.GetUpgrade("dibble_upgrade_count", out upgradeData)
                && saveData.GetUpgrade("dibble_discount", out discount))
            {
                // The discount is capped at 2, and the count is lowered by the excess. For
                // example, a count of 10 with a discount of 5 becomes a count of 7 with a discount
                // of 2.
                if (discount.value > 2)
                {
                    upgradeData.value -= discount.value - 2;
                    discount.value = 2;
                }
            }

            UpgradeData summonCount;
            // Keeps max_summon_count at least summon_count. For example, summon 4 with max 3
            // raises max to 4; with no max entry, one is added with value 4.
            if (saveData.GetUpgrade(Upgrade.summon_count, out summonCount))
            {
                UpgradeData maxSummonCount;
                if (saveData.GetUpgrade(Upgrade.max_summon_count, out maxSummonCount))
                {
                    maxSummonCount.value = Mathf.Max(maxSummonCount.value, summonCount.value);
                }
                else
                {
                    saveData.AddUpgrade(new UpgradeData(Upgrade.max_summon_count, summonCount.value));
                }
            }

            UpgradeData mushroomHat;
            // When the mushroom value is above 1, apprentice_met becomes apprentice - hat - 1,
            // clamped by the slot entry's own range (0..100 for entries built from upgradeString).
            // For example, 5 and 3 give 1. The hat is then set to 1.
            if (saveData.GetUpgrade(Upgrade.mushroom_green, out mushroomHat) && mushroomHat.value > 1)
            {
                UpgradeData apprenticeMet;
                if (saveData.GetUpgrade(Upgrade.apprentice_met, out apprenticeMet))
                {
                    apprenticeMet.value = Mathf.Clamp(apprenticeMet.value - mushroomHat.value - 1, apprenticeMet.min, apprenticeMet.max);
                }

                mushroomHat.value = 1;
            }

            UpgradeData otherMineUnlocked, crystalLordDefeated;
            // Adds othermine_unlocked = 1 only when that entry is absent and crystallord_defeated
            // is above 0; an existing entry is left unchanged even at 0.
            if (!saveData.GetUpgrade(Upgrade.othermine_unlocked, out otherMineUnlocked) 
                && saveData.GetUpgrade(Upgrade.crystallord_defeated, out crystalLordDefeated)
                && crystalLordDefeated.value > 0)
            {
                saveData.AddUpgrade(new UpgradeData(Upgrade.othermine_unlocked, 1));
            }

            // The altar item is cleared only when its id resolves to an item that disallows the
            // altar; ids that match no item are kept.
            ItemData itemData = this.GetItemData(saveData.altarItemID);
            if (itemData != null && !itemData.AllowOnAltar)
            {
                saveData.altarItemID = string.Empty;
            }

            // List.Remove drops only the first occurrence of the guid.
            saveData.unlocked.Remove(m_netherUnlockItem.guid);
        }

        /// <summary>
        /// This compares references with the shared placeholder, so it is true after any Load, even
        /// of a slot whose file does not exist.
        /// </summary>
        public bool IsSaveFileLoaded()
        {
            return mActiveSaveData != kDefaultSave;
        }

        /// <summary>
        /// Makes the slot active even when it has no file; the return value only reports whether
        /// the file exists.
        /// </summary>
        public bool Load(int index)
        {
            mActiveSaveData = mSaveDatas[index];
            return mActiveSaveData.IsValid;
        }

        /// <summary>
        /// The replacement record keeps the slot's filename but has a new guid. If the file is
        /// deleted, the old record is written to DeletedSaves/&lt;old guid&gt;.json and the slot is
        /// replaced. If there is no file or deletion fails, the method returns false and leaves the
        /// slot unchanged.
        /// </summary>
        public bool Delete(int index)
		{
			SaveData newSave = new SaveData { guid = GUID.get(), filename = mSaveDatas[index].filename };
			
			if (mSaveDatas[index].Delete())
			{
				Directory.CreateDirectory(DeletedSavePath);
				string fileName = Path.Combine(DeletedSavePath, string.Format("{0}.json", mSaveDatas[index].guid));
				// This write is outside any try, so an IO error here reaches the caller after the
				// slot file is already gone.
				using (TextWriter writer = File.CreateText(fileName))
				{
					writer.Write(JsonUtility.ToJson(mSaveDatas[index], true));
					writer.Flush();
				}
				mSaveDatas[index] = newSave;

				return true;
			}

            return false;
        }

        /// <summary>
        /// Writes only the config; failures are logged and do not throw.
        /// </summary>
        public void Save()
        {
            try
            {
                using (TextWriter writer = File.CreateText(ConfigFileName))
                {
                    writer.Write(JsonUtility.ToJson(mConfigData, true));
                    writer.Flush();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// Copies the top-level *.json files of SavePath into a new guid-named folder under Backup,
        /// then keeps only the ten newest backup folders. Any exception stops the remaining steps
        /// and is logged; for example, a missing Saves folder makes GetFiles throw, so pruning is
        /// skipped that time.
        /// </summary>
        public void Backup()
        {
            try
            {
                if (!Directory.Exists(BackupPath))
                {
                    Directory.CreateDirectory(BackupPath);
                }

                // Copy the save files.
                DirectoryInfo saveDirectory = new DirectoryInfo(SavePath);
                FileInfo[] saveFiles = saveDirectory.GetFiles("*.json");

                // When there are no slot files, no backup folder is created, but pruning still
                // runs.
                if (saveFiles.Length > 0)
                {
                    string newFolderPath = Path.Combine(BackupPath, GUID.get());
                    Directory.CreateDirectory(newFolderPath);

                    foreach (FileInfo element in saveFiles)
                    {
                        string targetFilePath = Path.Combine(newFolderPath, element.Name);
                        // overwrite is false, but each backup goes into a new folder, so the
                        // target names do not already exist there.
                        element.CopyTo(targetFilePath, false);
                    }
                }

                // Remove the oldest folders.
                DirectoryInfo backupDirectory = new DirectoryInfo(BackupPath);
                DirectoryInfo[] backupFolders = backupDirectory.GetDirectories();

                // Sorts newest first by creation time, so indexes 0 to 9 are kept. For example,
                // with 12 folders the two oldest, at indexes 10 and 11, are deleted along with
                // their contents.
                Array.Sort(backupFolders, (lhs, rhs) =>
                {
                    return rhs.CreationTime.CompareTo(lhs.CreationTime);
                });

                for (int i = 0; i < backupFolders.Length; ++i)
                {
                    DirectoryInfo backupFolder = backupFolders[i];

                    if (i >= 10)
                    {
                        backupFolder.Delete(true);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// Zeroes the counters on Items only; unlike Initialize, it leaves the default lists and
        /// UpgradeItems untouched.
        /// </summary>
        public void Reset()
        {
            foreach (ItemData element in Items)
            {
                element.DropCount = 0;
                element.DiscoverCount = 0;
            }
        }

        /// <summary>
        /// Points the active slot back at the shared placeholder, which makes IsSaveFileLoaded
        /// false.
        /// </summary>
        public void Unload()
        {
            mActiveSaveData = kDefaultSave;
        }

        /// <summary>
        /// Snapshots the current run into the active slot's story or rogue autosave record and
        /// writes the slot file. The record is replaced before the player check, so with no player
        /// or avatar the in-memory record holds only seed and zone and nothing is written to disk.
        /// </summary>
        public void AutoSave(Simulation sim, Game.GameMode mode)
        {
            if (IsSaveFileLoaded())
            {
                AutoSaveData data = mActiveSaveData.ClearAutoSave(mode);
                data.seed = sim.MasterSeed;
                data.zone = sim.Zone.Data.guid;

                SimulationPlayer player = sim.GetPlayerByIndex(0);
                if (player != null && player.Avatar != null)
                {
                    // Health, inventory and stats are used without null checks, so the avatar must
                    // carry all three extensions.
                    HealthExt health = player.Avatar.GetExtension<HealthExt>();
                    InventoryExt inventory = player.Avatar.GetExtension<InventoryExt>();
                    CasterExt caster = player.Avatar.GetExtension<CasterExt>();
                    StatsExt stats = player.Avatar.GetExtension<StatsExt>();

                    data.timer = stats.Timer;
                    data.hp = health.CurrentHP;
                    data.padding = health.Padding;
                    data.gold = inventory.GetResource(GoldResource);
                    data.thorium = inventory.GetResource(ThoriumResource);
                    data.nether = inventory.GetResource(NetherResource);
                    data.bombs = inventory.GetResource(BombResource);
                    data.keys = inventory.GetResource(KeyResource);

                    // Each equipment slot records only its index-0 item's entity guid, and an
                    // empty slot leaves the field null.
                    EquipmentExt bomb = inventory.GetEquipment("bomb", 0);
                    if(bomb != null)
                    {
                        data.bomb = bomb.Entity.Guid;
                    }

                    EquipmentExt gloves = inventory.GetEquipment("gloves", 0);
                    if (gloves != null)
                    {
                        data.gloves = gloves.Entity.Guid;
                    }

                    EquipmentExt weapon = inventory.GetEquipment("weapon", 0);
                    if (weapon != null)
                    {
                        data.weapon = weapon.Entity.Guid;
                    }

                    EquipmentExt hat = inventory.GetEquipment("hat", 0);
                    if (hat != null)
                    {
                        data.hat = hat.Entity.Guid;
                    }

                    // Only filled potion slots are recorded, each with its guid and current HP, so
                    // list positions need not match slot indexes.
                    for(int i = 0; i < inventory.PotionSlotCount; ++i)
                    {
                        EquipmentExt potion = inventory.GetEquipment("potion", i);
                        if(potion != null)
                        {
                            int potionHP = inventory.GetEquipmentHP("potion", i);
                            data.potionDatas.Add(new AutoSaveData.PotionData(potion.Entity.Guid, potionHP));
                        }
                    }

                    foreach (StatusEffectExt element in health.StatusEffects)
                    {
                        // Effects are kept when shown in the UI or flagged Save; user data is
                        // stored only when SaveUserData is set, otherwise 0.
                        if (element.ShowInUI || element.Save)
                        {
                            data.statusEffects.Add(new AutoSaveData.StatusEffectData(element.Entity.Guid, element.Level, element.RemainingDuration, element.SaveUserData ? element.Entity.UserData : 0, element.Entity.UserString, element.Sticky));
                        }
                    }

                    foreach (KeyValuePair<int, List<Modifier>> element in player.Avatar.Modifiers)
                    {
                        foreach (Modifier modifier in element.Value)
                        {
                            if (modifier.autosave)
                            {
                                // The casts require boolAmount and floatAmount to be
                                // SharedVariable<bool> and SharedVariable<float> instances; any
                                // other type throws InvalidCastException.
                                data.modifiers.Add(new AutoSaveData.ModifierData(modifier.id, modifier.typeName, modifier.memberName, modifier.operatorName, ((BehaviorDesigner.Runtime.SharedVariable<bool>)modifier.boolAmount).Value, ((BehaviorDesigner.Runtime.SharedVariable<float>)modifier.floatAmount).Value));
                            }
                        }
                    }

					PetOwnerExt petOwner = player.Avatar.GetExtension<PetOwnerExt>();
					if (petOwner != null)
					{
						foreach(PetOwnerExt.PetSlot slot in petOwner.PetSlots)
						{
							if(slot.pet != null)
							{
								InventoryExt petInventory = slot.pet.GetExtension<InventoryExt>();
								if(petInventory != null && slot.pet.Data != null)
								{
									int xp = petInventory.GetResource(m_xpResource);
                                    data.familiarXP.Add(new AutoSaveData.FamiliarXPData(slot.pet.Data.guid, xp));
								}
							}
						}
					}

                    // DropCount lives on the shared ItemData objects, so this records every item
                    // dropped since the last Initialize or Reset.
                    foreach (ItemData element in Items)
                    {
                        if (element.DropCount > 0)
                        {
                            data.dropHistory.Add(element.guid);
                        }
                    }

                    foreach (EntityData element in stats.KillHistory)
                    {
                        data.killHistory.Add(element.guid);
                    }

                    foreach (ItemData element in stats.PickupHistory)
                    {
                        data.pickupHistory.Add(element.guid);
                    }

                    foreach (ItemData element in stats.PrayHistory)
                    {
                        data.prayHistory.Add(element.guid);
                    }

					// Writes the whole slot, including upgrades and unlock lists, not only the
					// autosave record.
					mActiveSaveData.Save();
                }
            }
        }

        /// <summary>
        /// Replaces the record for the mode (Story, or the rogue record for any other mode) and
        /// writes the file at once; nothing happens when no slot is loaded.
        /// </summary>
        public void ClearAutoSave(Game.GameMode mode)
        {
            if (mActiveSaveData != kDefaultSave)
            {
                mActiveSaveData.ClearAutoSave(mode);
                mActiveSaveData.Save();
            }
        }

        /// <summary>
        /// Removing a slot entry makes GetUpgradeValue fall back to the definition default. For
        /// example, an upgrade defined at 1 with lifetime GameOver and stored at 4 reads 1 after
        /// ResetUpgrades(GameOver). The slot is not written to disk here.
        /// </summary>
        public void ResetUpgrades(UpgradeData.Lifetime lifetime)
        {
            foreach (UpgradeData upgrade in m_upgrades)
            {
                if (upgrade.lifetime == lifetime)
                {
                    mActiveSaveData.RemoveUpgrades((UpgradeData element) => { return element.key == upgrade.key; });
                }
            }
        }

        /// <summary>
        /// These three setters change only the in-memory config until Save.
        /// </summary>
        public void SetLanguage(int language)
        {
            mConfigData.language = language;
        }

        public void SetNewsDate(string date)
        {
            mConfigData.newsDate = date;
        }

        public void SetEmailAddress(string email)
        {
            mConfigData.emailAddress = email;
        }

        /// <summary>
        /// Linear search of Items; it returns null when no guid matches.
        /// </summary>
        public ItemData GetItemData(string guid)
        {
            return Items.Find((ItemData element) => { return element.guid == guid; });
        }

        /// <summary>
        /// The first guid match decides the result; when that entry is not a PlayerCharacterData,
        /// the result is null even if a later entry would fit.
        /// </summary>
        public PlayerCharacterData GetPCData(string key)
        {
            foreach (DataObject element in m_pcCollection)
            {
                if (element.guid == key)
                {
                    return element as PlayerCharacterData;
                }
            }

            return null;
        }

        /// <summary>
        /// Same first-match rule, with a cast to EntityData.
        /// </summary>
        public EntityData GetEnemyData(string key)
        {
            foreach (DataObject element in m_enemyCollection)
            {
                if (element.guid == key)
                {
                    return element as EntityData;
                }
            }

            return null;
        }

        public ZoneData GetZoneData(string key)
		{
            return Zones.Find((ZoneData element) => { return element.guid == key; });
		}

        /// <summary>
        /// These three lookups compare against the owning entity's Guid, returning the first match
        /// or null.
        /// </summary>
        public EquipmentExt GetEquipment(string key)
        {
            return Equipments.Find((EquipmentExt element) => { return element.Entity.Guid == key; });
        }

        public StatusEffectExt GetStatusEffect(string key)
        {
            return StatusEffects.Find((StatusEffectExt element) => { return element.Entity.Guid == key; });
        }

        public AbilityExt GetAbility(string key)
		{
            return Abilities.Find((AbilityExt element) => { return element.Entity.Guid == key; });
		}

        /// <summary>
        /// Returns the first entry with the key, or null.
        /// </summary>
        public ControllerData GetControllerMap(string key)
        {
            foreach (ControllerData element in mConfigData.controllerMap)
            {
                if (element.key == key)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// Empties each binding list but keeps the keyed entries, so AddControllerMap refills them
        /// in place.
        /// </summary>
        public void ClearControllerMaps()
        {
            foreach (ControllerData element in mConfigData.controllerMap)
            {
                element.values.Clear();
            }
        }

        /// <summary>
        /// Creates the keyed entry on first use, then appends; the same button map can be added
        /// more than once.
        /// </summary>
        public void AddControllerMap(string key, string buttonMap)
        {
            ControllerData map = mConfigData.controllerMap.Find((ControllerData element) => { return element.key == key; });
            if (map == null)
            {
                map = new ControllerData { key = key };
                mConfigData.controllerMap.Add(map);
            }

            map.values.Add(buttonMap);
        }

        /// <summary>
        /// Uses unscaled time, so changing Time.timeScale does not slow the count. With no slot
        /// loaded, the time goes into the shared placeholder.
        /// </summary>
        public void IncrementPlayTime()
        {
            mActiveSaveData.playTime += Time.unscaledDeltaTime;
        }

        public void SetPeonName(string name)
        {
            mActiveSaveData.peonName = name;
        }

        /// <summary>
        /// Packs eye into bits 16–23, skin into 8–15 and tunic into 0–7. For example, eye 2, skin 5
        /// and tunic 1 give (2&lt;&lt;16)|(5&lt;&lt;8)|1 = 132353. The fields stay separate only
        /// while every index is below 256.
        /// </summary>
        public int GetRandomPeonColor()
        {
            int eyeIndex = Rand.Range(0, m_eyePalettes.Count);
            int skinIndex = Rand.Range(0, m_skinPalettes.Count);
            int tunicIndex = Rand.Range(0, m_tunicPalettes.Count);

            return (eyeIndex << 16) | (skinIndex << 8) | tunicIndex;
        }

        public void SetPeonColor(int color)
        {
            mActiveSaveData.peonColor = color;
        }

        public void SetPeonID(string id)
        {
            mActiveSaveData.peonID = id;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it first.
        /// </summary>
        public void GetUpgradeKeys(List<string> keys)
        {
            foreach (UpgradeData upgrade in m_upgrades)
            {
                keys.Add(upgrade.key);
            }
        }

        /// <summary>
        /// Creates the slot entry seeded with the definition default when missing, adds amount, and
        /// clamps when the definition says so. For example, with default 1, range 0..3 and no
        /// entry, the result is 2; from 3, adding 1 stays 3. It writes into the placeholder when no
        /// slot is loaded.
        /// </summary>
        public int IncrementUpgradeValue(string key, int amount = 1)
        {
            UpgradeData gData = FindUpgrade(key);

            UpgradeData sData;
            if (!mActiveSaveData.GetUpgrade(key, out sData))
            {
                sData = new UpgradeData(key, gData.value);
                mActiveSaveData.AddUpgrade(sData);
            }

            sData.value = gData.clamp ? Mathf.Clamp(sData.value + amount, gData.min, gData.max) : sData.value + amount;
            return sData.value;
        }

        /// <summary>
        /// Same seeding as IncrementUpgradeValue, but stores the clamped value given instead of
        /// adding.
        /// </summary>
        public void SetUpgradeValue(string key, int value)
        {
            UpgradeData gData = FindUpgrade(key);

            UpgradeData sData;
            if (!mActiveSaveData.GetUpgrade(key, out sData))
            {
                sData = new UpgradeData(key, gData.value);
                mActiveSaveData.AddUpgrade(sData);
            }

            sData.value = gData.clamp ? Mathf.Clamp(value, gData.min, gData.max) : value;
        }

        /// <summary>
        /// Returns the slot value when present, else the definition default; an unknown key gets a
        /// new definition and returns 0.
        /// </summary>
        public int GetUpgradeValue(string key)
        {
            UpgradeData upgrade;
            if (!mActiveSaveData.GetUpgrade(key, out upgrade))
            {
                upgrade = FindUpgrade(key);
            }

            return upgrade.value;
        }

        /// <summary>
        /// Slot value minus definition default. For example, default 1 and stored 3 give 2, and a
        /// key with no slot entry gives 0.
        /// </summary>
        public int GetUpgradeDelta(string key)
        {
            UpgradeData game = FindUpgrade(key);
            return GetUpgradeValue(key) - game.value;
        }

        public bool CheckSpawnCondition(Spawnable spawnable)
        {
            // Only the first condition for a spawnable is checked; with none, spawning is allowed.
            SpawnCondition condition = m_spawnConditions.SpawnConditions.Find((SpawnCondition element) => { return element.spawnable == spawnable; });
            return condition == null || Requirement.CheckAll(condition.requirements);
        }

        /// <summary>
        /// Returns the first blueprint sharing any hint bit with the item; data must not be null,
        /// since its Hint is read directly.
        /// </summary>
        public BlueprintData GetBlueprintData(ItemData data)
        {
            foreach (BlueprintData element in Blueprints)
            {
                if ((element.Hint & data.Hint) > 0)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first table whose RerollHint shares a bit with the item's hint, or null for
        /// a null item. LootTables keeps the unsorted Resources load order, which decides among
        /// overlapping tables.
        /// </summary>
        public LootTableData GetLootTable(ItemData data)
        {
            if(data != null)
            {
                foreach(LootTableData element in LootTables)
                {
                    if((element.RerollHint & data.Hint) > 0)
                    {
                        return element;
                    }
                }
            }

            return null;
        }

        public LootTableData GetLootTable(ItemData.ItemHint hint)
        {
            foreach (LootTableData element in LootTables)
            {
                if ((element.RerollHint & hint) > 0)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// A TemplateOverride wins. Otherwise the first basic template sharing a hint bit is used,
        /// and an error is logged with null returned when none matches.
        /// </summary>
        public Entity GetItemTemplate(ItemData data)
        {
            if (data.TemplateOverride != null)
            {
                return data.TemplateOverride;
            }

            foreach (ItemExt element in ItemTemplates)
            {
                if ((element.Hint & data.Hint) > 0)
                {
                    return element.Entity;
                }
            }

            Debug.LogErrorFormat("Unable to find Template for ItemData '{0}'", data);
            return null;
        }

        /// <summary>
        /// Default unlocks come from Initialize and are never stored in the slot, so they hold for
        /// every slot.
        /// </summary>
        public bool IsUnlocked(ItemData data)
        {
            return data != null && (mDefaultUnlocked.Contains(data.guid) || Unlocked.Contains(data.guid));
        }

        /// <summary>
        /// The Unlocked check keeps duplicates out of the slot list and keeps default unlocks out
        /// of it.
        /// </summary>
        public void Unlock(ItemData data)
        {
            if (data != null && !IsUnlocked(data))
            {
                Unlocked.Add(data.guid);
            }
        }

        /// <summary>
        /// Only slot unlocks can be removed; a default-unlocked item stays unlocked after Lock.
        /// </summary>
        public void Lock(ItemData data)
        {
            if(data != null && IsUnlocked(data))
            {
                Unlocked.Remove(data.guid);
            }
        }

        public bool IsDiscovered(DataObject data)
        {
            return data != null && (mDefaultDiscovered.Contains(data.guid) || Discovered.Contains(data.guid));
        }

        /// <summary>
        /// Returns true only the first time an object is discovered, and unlocks it as well when
        /// the item is flagged AutoUnlock.
        /// </summary>
        public bool Discover(DataObject data)
        {
            if (data != null && !IsDiscovered(data))
            {
                Discovered.Add(data.guid);

                ItemData item = data as ItemData;
                if (item != null && item.AutoUnlock)
                {
                    Unlock(item);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the config list; data must not be null.
        /// </summary>
        public bool IsBlacklisted(DataObject data)
        {
            return Blacklisted.Contains(data.guid);
        }

        /// <summary>
        /// Appends matches from the default list, then from the slot list. The return is
        /// results.Count &gt; 0, so entries already in the list before the call also make it true.
        /// </summary>
        public bool GetUnlockedItems(List<DataObject> results, ItemData.ItemHint hint)
        {
            foreach (string guid in mDefaultUnlocked)
            {
                ItemData data = Items.Find((ItemData element) => { return element.guid == guid; });
                if (data != null && ((data.Hint & hint) > 0))
                {
                    results.Add(data);
                }
            }

            foreach (string guid in Unlocked)
            {
                ItemData data = Items.Find((ItemData element) => { return element.guid == guid; });
                if (data != null && ((data.Hint & hint) > 0))
                {
                    results.Add(data);
                }
            }

            return results.Count > 0;
        }

        /// <summary>
        /// The slot pass skips items that are already unlocked, but the default pass does not. The
        /// return value counts any entries already in results.
        /// </summary>
        public bool GetDiscoveredItems(List<ItemData> results, ItemData.ItemHint hint)
        {
            foreach (string guid in mDefaultDiscovered)
            {
                ItemData data = Items.Find((ItemData element) => { return element.guid == guid; });
                if (data != null && ((data.Hint & hint) > 0))
                {
                    results.Add(data);
                }
            }

            foreach (string guid in Discovered)
            {
                ItemData data = Items.Find((ItemData element) => { return element.guid == guid; });
                if (data != null && !data.IsUnlocked && ((data.Hint & hint) > 0))
                {
                    results.Add(data);
                }
            }

            return results.Count > 0;
        }

        /// <summary>
        /// These familiar and altar methods read or write the active slot only; nothing is saved to
        /// disk here.
        /// </summary>
        public bool IsFamiliarEquipped(EntityData data)
        {
            return Familiar == data.guid;
        }

        public void ClearFamiliar()
        {
            mActiveSaveData.familiar = string.Empty;
        }

        public void SetFamiliar(EntityData data)
        {
            mActiveSaveData.familiar = data.guid;
        }

        public void ClearAltarItem()
        {
            mActiveSaveData.altarItemID = string.Empty;
        }

        public void SetAltarItem(EntityData data)
        {
            mActiveSaveData.altarItemID = data.guid;
        }

        /// <summary>
        /// Returns 0 for data that is not EnemyData or whose tier has no entry.
        /// </summary>
        public int GetRogueModeHP(EntityData data)
        {
            EnemyData enemyData = data as EnemyData;
            if(enemyData != null)
            {
                foreach(EnemyData.HPTierData element in m_hpTiers)
                {
                    if(element.hpTier == enemyData.HPTier)
                    {
                        return element.hp;
                    }
                }
            }

            return 0;
        }

        public int GetRogueModeDamage(EnemyData.DamageTierType damageTier)
        {
            foreach(EnemyData.DamageTierData element in m_damageTiers)
            {
                if(element.damageTier == damageTier)
                {
                    return element.damage;
                }
            }

            return 0;
        }

        /// <summary>
        /// Keeps the slot's list free of duplicate guids.
        /// </summary>
        public void AddLogEntry(LogEntryData entry)
        {
            if (!LogEntries.Contains(entry.guid))
            {
                LogEntries.Add(entry.guid);
            }
        }

        /// <summary>
        /// Appends in the order entries were added to the slot; guids with no matching asset are
        /// skipped.
        /// </summary>
        public bool GetLogEntries(List<LogEntryData> results)
        {
            foreach(string index in LogEntries)
            {
                LogEntryData logEntryData = AllLogEntries.Find((LogEntryData element) => { return element.guid == index; });
                if(logEntryData != null)
                {
                    results.Add(logEntryData);
                }
            }

            return results.Count > 0;
        }

        public LocID GetRandomDeathFlavor()
        {
            if (m_deathFlavor.Count > 0)
		    {
                return m_deathFlavor[Rand.Range(0, m_deathFlavor.Count)];
		    }

		    return Localizer.InvalidLocID;
        }

        /// <summary>
        /// Never returns null. An unknown key gets a new unclamped definition with value 0, added
        /// to m_upgrades so later lookups share it.
        /// </summary>
        private UpgradeData FindUpgrade(string key)
        {
            foreach (UpgradeData element in m_upgrades)
            {
                if (element.key == key)
                {
                    return element;
                }
            }

            UpgradeData upgrade = new UpgradeData(key, 0);
            m_upgrades.Add(upgrade);

            return upgrade;
        }

        /// <summary>
        /// Only entries of type Landetor.UpgradeData, which is not the nested UpgradeData, are
        /// checked; the result is true when any of their keys reads above its default.
        /// </summary>
        private bool HasUpgradeInCollection(DataObjectCollection collection)
        {
            foreach (DataObject data in collection)
            {
                if ((data as Landetor.UpgradeData) != null && GetUpgradeDelta((data as Landetor.UpgradeData).Upgrade) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The || chain stops at the first collection with an upgraded entry.
        /// </summary>
        public bool HasHubUpgrades()
        {
            return HasUpgradeInCollection(TunicUpgrades) || HasUpgradeInCollection(WeaponUpgrades) || HasUpgradeInCollection(GloveUpgrades) || HasUpgradeInCollection(SackUpgrades) || HasUpgradeInCollection(RangeUpgrades) || HasUpgradeInCollection(BombUpgrades) || HasUpgradeInCollection(MiscUpgrades);
        }

        /// <summary>
        /// Counts loot entries not discovered by default or in the slot. For example, with 5
        /// entries of which 2 are discovered, it returns 3; a null loot item always counts, since
        /// IsDiscovered(null) is false.
        /// </summary>
        public int GetRemainingBlueprintCount()
        {
            int remaining = 0;

            foreach (LootTableData.LootData loot in BlueprintTable.Loot)
            {
                if (!IsDiscovered(loot.item))
                {
                    ++remaining;
                }
            }

            return remaining;
        }

        /// <summary>
        /// Serialized to Config.json. kDefaultQuality (-1) is also what the version-4 migration in
        /// Setup writes.
        /// </summary>
        [Serializable]
        public class ConfigData
        {
            public const int kLowQuality = 0;
            public const int kHighQuality = 1;
            public const int kDefaultQuality = -1;

            public const float kDefaultVolume = 1.0f;
            public const float kDefaultMusicVolume = 1.0f;
            public const float kDefaultSFxVolume = 1.0f;
            public const float kDefaultBrightness = 0.0f;
            public const float kDefaultContrast = 0.0f;
            public const float kDefaultGamma = 1.0f;
            public const float kDefaultOpacity = 1.0f;
            public const float kDefaultDeadzone = 0.4f;
            public const bool kDefaultConfineCursor = true;
            public const bool kDefaultScreenShake = true;
            public const bool kDefaultControllerRumble = true;
            public const bool kDefaultFullHealthPickup = true;
            public const bool kDefaultMouseAim = true;
            public const bool kDefaultShowEnemyHP = true;
            public const bool kDefaultAutohideMinimap = true;
            public const bool kDefaultTimer = false;
            public const bool kDefaultAutoswapPotion = true;
            public const bool kDefaultSpeedBoots = true;

            /// <summary>
            /// Overwritten with kVersion after any existing file is read in Setup.
            /// </summary>
            public int version = kVersion;
            public int language = -1;
            public string newsDate = string.Empty;
            public string emailAddress = string.Empty;
            public List<string> blacklisted = new List<string>();
            public List<ControllerData> controllerMap = new List<ControllerData>();
            public int graphicsQuality = kDefaultQuality;
            public float volume = kDefaultVolume;
            public float musicVolume = kDefaultMusicVolume;
            public float sfxVolume = kDefaultSFxVolume;
            public float brightness = kDefaultBrightness;
            public float contrast = kDefaultContrast;
            public float gamma = kDefaultGamma;
            public float opacity = kDefaultOpacity;
            public float deadzone = kDefaultDeadzone;
            public bool confineCursor = kDefaultConfineCursor;
            public bool screenShake = kDefaultScreenShake;
            public bool controllerRumble = kDefaultControllerRumble;
            public bool fullHealthPickup = kDefaultFullHealthPickup;
            public bool mouseAim = kDefaultMouseAim;
            public bool showEnemyHP = kDefaultShowEnemyHP;
            public bool autohideMinimap = kDefaultAutohideMinimap;
            public bool timer = kDefaultTimer;
            public bool autoswapPotion = kDefaultAutoswapPotion;
            public bool speedBoots = kDefaultSpeedBoots;
            public bool minimapExpanded = false;
			public bool seenEAMessage = false;
        }

        /// <summary>
        /// One input key and the button-map strings bound to it.
        /// </summary>
        [Serializable]
        public class ControllerData
        {
            public string key = string.Empty;
            public List<string> values = new List<string>();
        }

        /// <summary>
        /// Snapshot of a run written by AutoSave; a timer of -1 marks an empty record, which is
        /// what IsValid checks.
        /// </summary>
        [Serializable]
        public class AutoSaveData
        {
            [Serializable]
            public class PotionData
            {
                public string id;
                public int currentHP;

                public PotionData(string id, int currentHP)
                {
                    this.id = id;
                    this.currentHP = currentHP;
                }
            }

            [Serializable]
            public class StatusEffectData
            {
                public string id;
                public int level;
                public float duration;
                public int userData;
                public string userString;
                public bool sticky;

                public StatusEffectData(string id, int level, float duration, int userData, string userString, bool sticky)
                {
                    this.id = id;
                    this.level = level;
                    this.duration = duration;
                    this.userData = userData;
                    this.userString = userString;
                    this.sticky = sticky;
                }
            }

            [Serializable]
            public class ModifierData
            {
                public string id;
                public string typeName;
                public string memberName;
                public string operatorName;
                public bool boolAmount;
                public float floatAmount;

                public ModifierData(string id, string typeName, string memberName, string operatorName, bool boolAmount, float floatAmount)
                {
                    this.id = id;
                    this.typeName = typeName;
                    this.memberName = memberName;
                    this.operatorName = operatorName;
                    this.boolAmount = boolAmount;
                    this.floatAmount = floatAmount;
                }
            }

			[Serializable]
			public class FamiliarXPData
			{
				public string id = string.Empty;
				public int xp;

				public FamiliarXPData(string id, int xp)
				{
					this.id = id;
					this.xp = xp;
				}
			}

            /// <summary>
            /// Filled from the simulation before the player check, so an otherwise empty record can
            /// still hold these two fields.
            /// </summary>
            public int seed;
            public string zone;
            public float timer = -1f;
            public int hp;
            public int padding;
            public int gold;
            public int thorium;
            public int nether;
            public int bombs;
            public int keys;
            public string bomb;
            public string gloves;
            public string weapon;
            public string hat;
            public List<string> potions = new List<string>();
            public List<PotionData> potionDatas = new List<PotionData>();
            public List<StatusEffectData> statusEffects = new List<StatusEffectData>();
            public List<ModifierData> modifiers = new List<ModifierData>();
            public List<FamiliarXPData> familiarXP = new List<FamiliarXPData>();
            public List<string> dropHistory = new List<string>();
            public List<string> killHistory = new List<string>();
            public List<string> pickupHistory = new List<string>();
            public List<string> prayHistory = new List<string>();

			public bool IsValid { get { return timer != -1f; } }
        }

        /// <summary>
        /// One save slot, stored as JSON at filename. Upgrades is an auto-property, which
        /// JsonUtility does not serialize, so the list is written as upgradeString and rebuilt from
        /// it by Initialize.
        /// </summary>
        [Serializable]
        public class SaveData
        {
            /// <summary>
            /// Set by RefreshSaveData and by Delete's replacement record; it stays null on the
            /// shared placeholder.
            /// </summary>
            [NonSerialized]
            public string filename;
            public int version;
            public string guid;
            public float playTime;
            public string peonName;
            public int peonColor;
            public string peonID;
            /// <summary>
            /// New slots start with this fixed familiar guid, which ClearFamiliar and SetFamiliar
            /// replace.
            /// </summary>
            public string familiar = "4f2ebf67c2ab4103bba07ae33f8fce10";
            public string altarItemID;
            public List<string> unlocked = new List<string>();
            public List<string> discovered = new List<string>();
            public List<string> logEntries = new List<string>();
            public List<UpgradeData> Upgrades { get; private set; } = new List<UpgradeData>();

            /// <summary>
            /// Has the form "key:value," for each entry, for example "keyA:3,keyB:1,". The trailing
            /// comma leaves an empty piece that Initialize skips.
            /// </summary>
            public string upgradeString = string.Empty;
            [SerializeField]
            private AutoSaveData autoSaveData = new AutoSaveData();
            [SerializeField]
            private AutoSaveData rogueSaveData = new AutoSaveData();

			/// <summary>
			/// The rogue record takes priority whenever it is valid; otherwise the story record is
			/// returned, even when that one is empty.
			/// </summary>
			public AutoSaveData AutoSaveData
			{
				get
				{
					return rogueSaveData.IsValid ? rogueSaveData : autoSaveData;
				}
			}

			/// <summary>
			/// File.Exists returns false for a null or missing path, so the placeholder and slots
			/// without files are invalid.
			/// </summary>
			public bool IsValid { get { return File.Exists(filename); } }

            /// <summary>
            /// Appends to Upgrades without clearing it. A piece with no colon throws
            /// IndexOutOfRangeException, and a value that is not a number throws FormatException;
            /// neither is caught here.
            /// </summary>
            public void Initialize()
            {
                if(!string.IsNullOrEmpty(upgradeString))
                {
                    string[] upgradeSplit = upgradeString.Split(',');
                    foreach(string element in upgradeSplit)
                    {
                        if(!string.IsNullOrEmpty(element))
                        {
                            string[] kvpSplit = element.Split(':');
                            Upgrades.Add(new UpgradeData(kvpSplit[0], Convert.ToInt32(kvpSplit[1])));
                        }
                    }
                }
            }

            /// <summary>
            /// Rebuilds upgradeString from Upgrades before serializing, since only the string is
            /// stored. It returns false and logs when the write fails.
            /// </summary>
            public bool Save()
            {
                StringBuilder sb = new StringBuilder();
                foreach(UpgradeData upgrade in Upgrades)
                {
                    if(upgrade != null)
                    {
                        sb.AppendFormat("{0}:{1},", upgrade.key, upgrade.value);
                    }
                }

                upgradeString = sb.ToString();

                try
                {
                    using (TextWriter writer = File.CreateText(filename))
                    {
                        writer.Write(JsonUtility.ToJson(this, true));
                        writer.Flush();
                    }

                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }

                return false;
            }

            /// <summary>
            /// Returns false when there is no file or when deletion throws; the in-memory record is
            /// left as it is.
            /// </summary>
            public bool Delete()
            {
                if (IsValid)
                {
                    try
                    {
                        File.Delete(filename);
                        return true;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.Message);
                    }
                }

                return false;
            }

            /// <summary>
            /// Story mode resets the story record and every other mode resets the rogue record; the
            /// new empty record is returned for the caller to fill.
            /// </summary>
            public AutoSaveData ClearAutoSave(Game.GameMode mode)
            {
                if(mode == Game.GameMode.Story)
                {
                    autoSaveData = new AutoSaveData();
                    return autoSaveData;
                }
                else
                {
                    rogueSaveData = new AutoSaveData();
                    return rogueSaveData;
                }
            }

            /// <summary>
            /// Returns the first entry with the key, or null and false.
            /// </summary>
            public bool GetUpgrade(string key, out UpgradeData upgrade)
            {
                foreach (UpgradeData element in Upgrades)
                {
                    if (element.key == key)
                    {
                        upgrade = element;
                        return true;
                    }
                }

                upgrade = null;
                return false;
            }

            public void AddUpgrade(UpgradeData upgrade)
            {
                Upgrades.Add(upgrade);
            }

            public void RemoveUpgrades(Predicate<UpgradeData> match)
            {
                Upgrades.RemoveAll(match);
            }

            /// <summary>
            /// Checks only the slot's own list, unlike GameData.IsDiscovered, which also counts
            /// default discoveries.
            /// </summary>
            public bool IsDiscovered(DataObject data)
            {
                return discovered.Contains(data.guid);
            }
        }

        /// <summary>
        /// Static and shared by every GameData instance; it stands for "no slot loaded" and is
        /// compared by reference in IsSaveFileLoaded and ClearAutoSave.
        /// </summary>
        private static readonly SaveData kDefaultSave = new SaveData();
        private static readonly List<string> kEmpty = new List<string>();

        private ConfigData mConfigData = new ConfigData();
        /// <summary>
        /// The array size sets how many slots RefreshSaveData reads; its entries are null until
        /// that runs.
        /// </summary>
        private SaveData[] mSaveDatas = new SaveData[3];
        private SaveData mActiveSaveData = kDefaultSave;
        /// <summary>
        /// Rebuilt by Initialize from item flags and never written into a slot, so they apply to
        /// every slot alike.
        /// </summary>
        private List<string> mDefaultUnlocked = new List<string> { };
        private List<string> mDefaultDiscovered = new List<string> { };
    }
}
