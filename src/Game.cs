/*
 * Owns every manager as a singleton, loads them in a fixed order spread across frames, and then
 * drives them each frame. Awake registers the instance and GameData, seeds the RNG, creates
 * players and starts LoadCoroutine. Update does nothing until LoadStatus reaches Complete; after
 * that it calls each manager's Process in a set order. QuitToTitle, Restart, GoRogue and GameOver
 * move between the title screen, Story and Rogue runs by resetting upgrades by lifetime,
 * autosaving, and choosing the next master seed. On application quit, Shutdown autosaves a Story
 * run sitting at the starting zone and then shuts the managers down.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

namespace Landetor
{
    public class Game : MonoBehaviour
    {
        /// <summary>
        /// Loading is the default value. LoadCoroutine moves it to Safe once data and localization
        /// are ready, then to Complete once every manager and the Pool scene are loaded.
        /// </summary>
        public enum LoadStatusType
        {
            Loading,
            Safe,
            Complete
        };

        public enum GameState
        {
            None,
            Playing,
            GameOver
        }

        public enum GameMode
        {
            Story, // Normal Descent
            Rogue,
            Challenge, // Daily Descent
        }

        /// <summary>
        /// Assigned in Awake; reading it before any Game has woken returns null.
        /// </summary>
        public static Game Instance
        {
            get
            {
                return sInstance;
            }
        }

        /// <summary>
        /// GameOver(bool) acts only while State is Playing, and QuitToTitle sets State back to
        /// None.
        /// </summary>
        public GameState State { get; set; }
        public GameMode Mode { get; set; }

        /// <summary>
        /// Starts as a placeholder created in LoadCoroutine and is replaced by the PoolManager
        /// found in the Pool scene at the end of loading.
        /// </summary>
        public PoolManager PoolManager { get; private set; }

        public void Quit ()
        {
            Application.Quit();
        }

        public void QuitToTitle()
        {
            // Costs are finalized and cleared, and Quit-lifetime upgrades reset, before the
            // autosave check, so any autosave below is taken after these resets.
            m_resourceManager.SetResourceUpgrades();

            m_resourceManager.ClearModifiedCosts();

            // Reset going to title screen early, kind of lame
            GameData.Instance.ResetUpgrades(GameData.UpgradeData.Lifetime.Quit);

            // Try to autosave when quitting at the end of a story mode
            if (Simulation.Zone.Data == m_startingZone && Mode == GameMode.Story)
            {
                GameData.Instance.AutoSave(Simulation, GameMode.Story);
            }

            State = GameState.None;

            // Manually reset our data immediately so initial values
            // work correctly
            GameData.Instance.Reset();
            // GameData is reset, saved and unloaded in that order before the zone changes, so what
            // gets saved is the freshly reset data.
            GameData.Instance.Save();
            GameData.Instance.Unload();

            Simulation.DestroyAvatars();
            // Avatars are destroyed before the zone load, so none carry over into the title zone.
            Simulation.LoadZone(m_titleZone, Direction.Up, "");
        }

        /// <summary>
        /// Unlike QuitToTitle, this neither recomputes resource upgrades nor saves data. It reloads
        /// the starting zone directly, passing "terminal" as the third argument in Rogue mode and
        /// an empty string otherwise.
        /// </summary>
        public void Restart()
        {
            GameData.Instance.Reset();

            m_inputSystem.Reset();

            m_audioManager.Reset();

            m_resourceManager.ClearModifiedCosts();

            Simulation.DestroyAvatars();
            // Don't reset resources, so we know for next run

            GameData.Instance.ResetUpgrades(GameData.UpgradeData.Lifetime.GameOver);
            // Upgrades are reset by lifetime: GameOver ones always, GameOverStory ones only in
            // Story mode, and Quit ones always, so a restart also clears what quitting would.
            if(Mode == GameMode.Story)
            {
                GameData.Instance.ResetUpgrades(GameData.UpgradeData.Lifetime.GameOverStory);
            }
            GameData.Instance.ResetUpgrades(GameData.UpgradeData.Lifetime.Quit);

            // Start normal
            Simulation.LoadZone(m_startingZone, Direction.Up, (Mode == GameMode.Rogue) ? "terminal" : string.Empty);
        }

        #region MonoBehaviour

        /// <summary>
        /// Logs a banner and environment details once. It then sends an app_start analytics event
        /// whose user_id is MacAddress and whose version carries the sSketchy marker from Version.
        /// </summary>
        void Start ()
        {
            Debug.Log    ("██╗   ██╗███╗   ██╗██████╗ ███████╗██████╗ ███╗   ███╗██╗███╗   ██╗███████╗");
            Debug.Log    ("██║   ██║████╗  ██║██╔══██╗██╔════╝██╔══██╗████╗ ████║██║████╗  ██║██╔════╝");
            Debug.Log    ("██║   ██║██╔██╗ ██║██║  ██║█████╗  ██████╔╝██╔████╔██║██║██╔██╗ ██║█████╗");
            Debug.Log    ("██║   ██║██║╚██╗██║██║  ██║██╔══╝  ██╔══██╗██║╚██╔╝██║██║██║╚██╗██║██╔══╝");
            Debug.Log    ("╚██████╔╝██║ ╚████║██████╔╝███████╗██║  ██║██║ ╚═╝ ██║██║██║ ╚████║███████╗");
            Debug.Log    (" ╚═════╝ ╚═╝  ╚═══╝╚═════╝ ╚══════╝╚═╝  ╚═╝╚═╝     ╚═╝╚═╝╚═╝  ╚═══╝╚══════╝");
            Debug.Log    (DateTime.Now.ToString("dddd, dd MMMM yyyy HH:mm:ss"));
            Debug.Log    ("Version [" + Application.version + "]\n");
            // MacAddress is read here and again for the analytics event, and each read walks the
            // network adapters anew.
            Debug.Log    ("OS [" + SystemInfo.operatingSystem + '/' + MacAddress + '/' + sSketchy + "]\n");
            Debug.Log    ("Install path [" + Directory.GetCurrentDirectory() + "]\n");
            Debug.Log    ("ComputeShader [" + SystemInfo.supportsComputeShaders + "]\n");
            Debug.Log    ("DeviceType [" + SystemInfo.graphicsDeviceType + "]\n");
            Debug.Log    ("DeviceVersion [" + SystemInfo.graphicsDeviceVersion + "]\n");
            Debug.Log    ("ShaderLevel [" + SystemInfo.graphicsShaderLevel + "]\n");

            Analytics.CustomEvent("app_start", new Dictionary<string, object>
            {
                { "version", Version },
                { "user_id", MacAddress },
                { "sketchy", sSketchy },
            });
        }

        void Update ()
        {
            // Nothing below runs until loading is Complete, since the managers are not all
            // initialized before then.
            if(LoadStatus != LoadStatusType.Complete)
            {
                return;
            }

            // Track play time for this save file
            if (State == GameState.Playing)
            {
                GameData.Instance.IncrementPlayTime();
            }

            // Applied every frame, so a change to the ConfineCursor setting takes effect on the
            // next frame without any other call.
            Cursor.lockState = GameData.Instance.ConfineCursor ? CursorLockMode.Confined : CursorLockMode.None;

            // Managers are processed in this fixed order each frame; the HUD runs last, after
            // simulation, input, decorators and behavior trees.
            PoolManager.Process();

            m_achievementManager.Process();

            m_chatManager.Process();

            m_statsManager.Process();

            m_simulation.Process();

            m_inputSystem.Process();

            m_decoratorManager.Process();

            m_behaviorTreeRunner.Process();

            m_hud.Process();
        }

        /// <summary>
        /// Runs every physics step without the LoadStatus check that Update uses, so
        /// Simulation.FixedProcess is also called while loading is still in progress.
        /// </summary>
        void FixedUpdate()
        {
            m_simulation.FixedProcess();
        }

        void OnApplicationQuit ()
        {
            Shutdown();
        }

        /// <summary>
        /// Mutes all audio while the window lacks focus and unmutes it when focus returns.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            m_audioManager.MuteAll(!focus);
        }

        /// <summary>
        /// Order matters here. The instance and GameData are set before anything that reads them,
        /// and the RNG is seeded before players are created and loading starts.
        /// </summary>
        void Awake()
        {
            sInstance = this;

            GameData.SetInstance(m_gameData);

            // Set RNG to random seed
            Rand.Initialize(Rand.NewSeed);

            // Allow one player (ie, avatar) per device/controller
            do
            {
            } while (Simulation.CreatePlayer());

            // The empty loop above keeps calling CreatePlayer until it returns false, so all
            // players exist before loading begins.
            StartCoroutine(LoadCoroutine());
        }

        #endregion

        #region Properties

        #region Managers

        public HUD                Hud                  { get { return m_hud; } }
        public Simulation         Simulation           { get { return m_simulation; } }
        public InputSystem        InputSystem          { get { return m_inputSystem; } }
        public FXManager          FxManager            { get { return m_fxManager; } }
        public EncounterManager   EncounterManager     { get { return m_encounterManager; } }
        public StageManager       StageManager         { get { return m_stageManager; } }
        public RoomManager        RoomManager          { get { return m_roomManager; } }
        public PopupManager       PopupManager         { get { return m_popupManager; } }
        public MissileManager     MissileManager       { get { return m_missileManager; } }
        public TooltipManager     TooltipManager       { get { return m_tooltipManager; } }
        public DecoratorManager   DecoratorManager     { get { return m_decoratorManager; } }
        public KickerManager      KickerManager        { get { return m_kickerManager; } }
        public AllianceManager    AllianceManager      { get { return m_allianceManager; } }
        public GameOverManager    GameOverManager      { get { return m_gameOverManager; } }
        public NamesManager       NamesManager         { get { return m_namesManager; } }
        public ResourceManager    ResourceManager      { get { return m_resourceManager; } }
        public AudioManager       AudioManager         { get { return m_audioManager; } }
        public MaterialManager    MaterialManager      { get { return m_materialManager; } }
        public SettingsManager    SettingsManager      { get { return m_settingsManager; } }
        public AchievementManager AchievementManager   { get { return m_achievementManager; } }
        public ChatManager        ChatManager          { get { return m_chatManager; } }
        public StatsManager       StatsManager         { get { return m_statsManager; } }
        public ExternalBehaviorRunner BehaviorTreeRunner { get { return m_behaviorTreeRunner; } }
        #endregion
        #region Zones

        public ZoneData StartingZone        { get { return m_startingZone; } }
        public ZoneData TitleZone { get { return m_titleZone; } }

        #endregion

        public LoadStatusType LoadStatus { get; private set; }

        /// <summary>
        /// Appends a trailing dot when sSketchy is set: an application version string v becomes
        /// "v.", and otherwise stays v unchanged.
        /// </summary>
        public string Version
        {
            get
            {
                return string.Format(sSketchy ? "{0}." : "{0}", Application.version);
            }
        }

        /// <summary>
        /// Returns the Steam persona name once SteamManager reports it is initialized, and the
        /// literal "Unknown User" otherwise.
        /// </summary>
        public string UserName
        {
            get
            {
                if(SteamManager.Initialized)
                {
                    return Steamworks.SteamFriends.GetPersonaName();
                }

                return "Unknown User";
            }
        }

        /// <summary>
        /// Computed on every read by walking all network interfaces. The first adapter that is up
        /// and returns a physical address wins, formatted by PhysicalAddress.ToString as hex digits
        /// without separators. If none qualifies, a fixed twelve-character fallback is returned.
        /// </summary>
        public string MacAddress
        {
            get
            {
                // Grab Mac Address of first active network adapter
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        PhysicalAddress physicalAdress = networkInterface.GetPhysicalAddress();
                        if (physicalAdress != null)
                        {
                            return physicalAdress.ToString();
                        }
                    }
                }

                return "000000000000";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called from OnApplicationQuit. As in QuitToTitle, only a Story run whose current zone is
        /// the starting zone is autosaved. The listed managers shut down next, then InputSystem and
        /// Simulation, with GameData last.
        /// </summary>
        void Shutdown()
        {
            if (Simulation.Zone.Data == m_startingZone && Mode == GameMode.Story)
            {
                GameData.Instance.AutoSave(Simulation, GameMode.Story);
            }

            m_achievementManager.Shutdown();

            m_chatManager.Shutdown();

            m_statsManager.Shutdown();

            m_fxManager.Shutdown();

            m_roomManager.Shutdown();

            m_stageManager.Shutdown();

            m_encounterManager.Shutdown();

            m_popupManager.Shutdown();

            m_missileManager.Shutdown();

            m_kickerManager.Shutdown();

            m_gameOverManager.Shutdown();

            m_resourceManager.Shutdown();

            m_audioManager.Shutdown();

            m_materialManager.Shutdown();

            m_settingsManager.Shutdown();

            m_behaviorTreeRunner.Shutdown();

            InputSystem.Shutdown();

            Simulation.Shutdown();

            GameData.Instance.Shutdown();
        }

        /// <summary>
        /// Autosaves the Story run first, while Mode is still Story and before the master seed is
        /// replaced, then switches to Rogue with a fresh seed. No zone is loaded here.
        /// </summary>
        public void GoRogue()
        {
            GameData.Instance.AutoSave(Simulation, GameMode.Story);

            Simulation.MasterSeed = Rand.NewSeed;
            Mode = GameMode.Rogue;
        }

        /// <summary>
        /// The Playing check means repeated calls in one run take effect only once. In every mode,
        /// resource upgrade costs are set and a GameOver simulation event carrying win is fired;
        /// Challenge mode gets nothing beyond that.
        /// </summary>
        public void GameOver(bool win)
        {
            if (State == GameState.Playing)
            {
                State = GameState.GameOver;

                // Set resource upgrade costs
                m_resourceManager.SetResourceUpgrades();

                if (Mode == GameMode.Story)
                {
                    // Story: a random character from PCCollection becomes the next peon, with a
                    // random name for its gender and a random color. The Story autosave is then
                    // cleared and a new seed chosen, so the next run starts fresh.
                    PlayerCharacterData character = GameData.Instance.PCCollection[Rand.Range(0, GameData.Instance.PCCollection.Count)] as PlayerCharacterData;
                    GameData.Instance.SetPeonID(character.guid);

                    string randomName = Instance.NamesManager.GetRandomName(character.Gender);
                    GameData.Instance.SetPeonName(randomName);

                    int randomColor = GameData.Instance.GetRandomPeonColor();
                    GameData.Instance.SetPeonColor(randomColor);

                    GameData.Instance.ClearAutoSave(GameMode.Story);

                    Simulation.MasterSeed = Rand.NewSeed;
                }
                else if(Mode == GameMode.Rogue)           
                {
                    if (!win)
                    {
                        // Lose progress on the Mines
                        GameData.Instance.SetUpgradeValue(Upgrade.othermine_count, 0);
                    }

                    // Rogue: after the Rogue autosave is cleared, the active save's AutoSaveData,
                    // if valid, receives the thorium and nether collected totals. It also supplies
                    // the master seed, so the next run reuses that seed instead of a new one.
                    GameData.Instance.ClearAutoSave(GameMode.Rogue);

                    GameData.AutoSaveData autoSave = GameData.Instance.ActiveSaveData.AutoSaveData;
                    if (autoSave.IsValid)
                    {
                        autoSave.thorium = GameData.Instance.GetUpgradeValue(Upgrade.thorium_collected);
                        autoSave.nether = GameData.Instance.GetUpgradeValue(Upgrade.nether_collected);

                        Simulation.MasterSeed = autoSave.seed;
                    }
                }

                Simulation.FireEvent(new SimulationEvent.GameOver(win));
            }
        }

        /// <summary>
        /// Always throws, so nothing after a call to it runs.
        /// </summary>
        public void Crash()
        {
            throw new System.Exception("Forced Crash!");
        }

        /// <summary>
        /// Each SetStatus yield logs a step and waits one frame, spreading initialization across
        /// frames. Yielding an async initializer's IEnumerator waits for it to finish before the
        /// next step. The order is a dependency chain: for example, localization reads the language
        /// from GameData, so GameData must initialize first.
        /// </summary>
        private IEnumerator LoadCoroutine()
        {
            // Initialize this ASAP - this needs to happen before the pool loads
            InputSystem.Initialize();

            new GameObject("SteamManager", typeof(SteamManager));

            yield return SetStatus("Initializing Steam");

            // A placeholder PoolManager exists so Update has one to process; it is swapped for the
            // Pool scene's own at the end.
            PoolManager = new GameObject("PoolManager").AddComponent<PoolManager>();

            yield return SetStatus("Initializing Data");
            GameData.Instance.Initialize();

            yield return SetStatus("Initializing LocStrings");
            Localizer.instance.Load((Localizer.LanguageType)GameData.Instance.Language);

            // Safe is set once data and localized strings are loaded, before the remaining
            // managers start.
            LoadStatus = LoadStatusType.Safe;

            yield return SetStatus("Initializing Achievements");
            m_achievementManager.Initialize();

            yield return SetStatus("Initializing Chat");
            m_chatManager.Initialize();

            yield return SetStatus("Initializing Stats");
            m_statsManager.Initialize();

            yield return SetStatus("Loading Encounters");
            yield return m_encounterManager.InitializeAsync();

            yield return SetStatus("Initializing HUD");
            m_hud.Initialize();

            yield return SetStatus("Initializing Simulation");
            Simulation.Initialize();

            yield return SetStatus("Initializing FX");
            m_fxManager.Initialize();

            yield return SetStatus("Initializing Stages");
            yield return m_stageManager.InitializeAsync();

            yield return SetStatus("Initializing Rooms");
            yield return m_roomManager.InitializeAsync();

            yield return SetStatus("Initializing Kickers");
            m_kickerManager.Initialize();

            yield return SetStatus("Initializing GameOver");
            m_gameOverManager.Initialize();

            yield return SetStatus("Initializing Decorators");
            m_decoratorManager.Initialize();

            yield return SetStatus("Initializing Resources");
            m_resourceManager.Initialize();

            yield return SetStatus("Initializing Audio");
            m_audioManager.Initialize();

            yield return SetStatus("Initializing Materials");
            m_materialManager.Initialize();

            yield return SetStatus("Initializing Settings");
            m_settingsManager.Initialize();

            yield return SetStatus("Initializing Behaviors");
            m_behaviorTreeRunner.Initialize();

            yield return SetStatus("Initializing Pool");
            yield return SceneManager.LoadSceneAsync("Pool", LoadSceneMode.Additive);

            yield return SetStatus("Done!");
            // Complete lets Update start processing managers, and the title zone is requested
            // right after.
            LoadStatus = LoadStatusType.Complete;

            Simulation.LoadZone(m_titleZone, Direction.Up, "");

            // OPTIONAL SCENES
            if (Application.CanStreamedLevelBeLoaded("Cheats"))
            {
                // The Cheats and Beta scenes load only when they can be loaded from the build,
                // each after the title zone has been requested.
                yield return SetStatus("Loading Cheats");
                yield return SceneManager.LoadSceneAsync("Cheats", LoadSceneMode.Additive);
            }

            if (Application.CanStreamedLevelBeLoaded("Beta"))
            {
                yield return SetStatus("Loading Beta");
                yield return SceneManager.LoadSceneAsync("Beta", LoadSceneMode.Additive);
            }

            // Hacky way of grabbing the latest copy of the pool scene once it's autoloaded
            foreach (GameObject go in SceneManager.GetSceneByName("Pool").GetRootGameObjects())
            {
                // For each root object of the Pool scene, the current PoolManager's GameObject is
                // destroyed and replaced by that root's PoolManager, which is then initialized.
                // With several roots, the last one processed is kept.
                Destroy(PoolManager.gameObject);

                PoolManager = go.GetComponent<PoolManager>();

                yield return PoolManager.InitializeAsync();
            }
        }
        #endregion

        #region Loading Internal

        /// <summary>
        /// Logs the step name and yields null once, so the caller resumes on the next frame.
        /// </summary>
        private IEnumerator SetStatus(string status)
        {
            Debug.Log(status);

            yield return null;
        }
        #endregion

        #region Fields

        /// <summary>
        /// Written by Awake, so a second Game waking would overwrite it.
        /// </summary>
        private static Game sInstance;

        [SerializeField]
        private GameData m_gameData;

        #region Managers

        [SerializeField]
        private HUD m_hud;

        [SerializeField]
        private Simulation m_simulation;

        [SerializeField]
        private InputSystem m_inputSystem;

        [SerializeField]
        private AchievementManager m_achievementManager;

        [SerializeField]
        private ChatManager m_chatManager;

        [SerializeField]
        private StatsManager m_statsManager;

        [SerializeField]
        private FXManager m_fxManager;

        [SerializeField]
        private EncounterManager m_encounterManager;

        [SerializeField]
        private StageManager m_stageManager;

        [SerializeField]
        private RoomManager m_roomManager;

        [SerializeField]
        private PopupManager m_popupManager;

        [SerializeField]
        private MissileManager m_missileManager;

        [SerializeField]
        private TooltipManager m_tooltipManager;

        [SerializeField]
        private DecoratorManager m_decoratorManager;

        [SerializeField]
        private KickerManager m_kickerManager;

        [SerializeField]
        private AllianceManager m_allianceManager;

        [SerializeField]
        private GameOverManager m_gameOverManager;

        [SerializeField]
        private NamesManager m_namesManager;

        [SerializeField]
        private ResourceManager m_resourceManager;

        [SerializeField]
        private AudioManager m_audioManager;

        [SerializeField]
        private MaterialManager m_materialManager;

        [SerializeField]
        private SettingsManager m_settingsManager;

        [SerializeField]
        private ExternalBehaviorRunner m_behaviorTreeRunner;

        #endregion

        [SerializeField]
        private ZoneData m_startingZone;      

        [SerializeField]
        private ZoneData m_titleZone;

        /// <summary>
        /// Never assigned in this class. It adds the trailing dot to Version and is logged and sent
        /// with the app_start event.
        /// </summary>
        public static bool sSketchy;
        #endregion

        public const int kInvalidPlayerID = -1;
        public const int kSystemPlayerID = 0;
    }
}
