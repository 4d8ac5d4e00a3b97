/*
 * Runs the title screen as an encounter. Activate keeps day or night scenery according to the
 * local clock, runs the base activation, puts a peon on each marker and starts three coroutines:
 * the delayed title popup, a request for the news page's Last-Modified header, and an endless
 * conveyor that spawns peons and shifts the queue toward the mine. The public Play, Continue,
 * Options, News and Quit either open popups or act directly; Play starts or loads a run, then
 * PlayCoroutine zooms in, loads the zone and updates the peon_count and play_count upgrades. OnGUI
 * draws a clickable warning while Steam is not initialized.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace Landetor
{
	public class TitleEncounter : Encounter
    {
        /// <summary>
        /// Runs once, because it unregisters itself before spawning avatars at "spawn"; Play
        /// registers it only when the loaded zone is not the game's starting zone.
        /// </summary>
        private static void OnZoneLoadBegin(SimulationEvent simEvent)
        {
            Game.Instance.Simulation.UnregisterEvent(SimulationEvent.EventType.ZoneLoadBegin, OnZoneLoadBegin);
            Game.Instance.Simulation.SpawnAvatars("spawn");
        }

        /// <summary>
        /// Queue of title peons with the head at index 0; each cycle the head is sent to the mine
        /// and dropped.
        /// </summary>
        private List<Entity> mPeons = new List<Entity>();

        [SerializeField]
        private Popup m_eaPopupPrefab;
        [SerializeField]
        private Popup m_titlePopupPrefab;
        [SerializeField]
        private Popup m_playPopupPrefab;
        [SerializeField]
        private Popup m_optionsPopupPrefab;
        [SerializeField]
        private Popup m_newsPopupPrefab;
        [SerializeField]
        private float m_playPopupDelay;
        [SerializeField]
        private Entity m_titlePeon;
        [SerializeField]
        private Transform m_mineMarker;
        [SerializeField]
        private List<Transform> m_markers;
        [SerializeField]
        private Transform m_spawnMarker;
        [SerializeField]
        private Transform m_zoomMarker;
        [SerializeField]
        private GameObject m_daytime;
        [SerializeField]
        private GameObject m_nighttime;
        [SerializeField]
        private ZoneData m_startingZone;
        [SerializeField, FMODUnity.EventRef]
        private string m_playAudio;

        /// <summary>
        /// Upgrade peon_count as read in Activate; PlayCoroutine writes back a reduced value.
        /// </summary>
        private int mPeonCount;
        private string mNewsDate;

        public override void Activate(Room room)
        {
            var now = System.DateTime.Now;
            // Night scenery runs from hour 20 up to hour 8 local time; the unused set is
            // destroyed.
            if(now.Hour >= 20 || now.Hour < 8)
            {
                DestroyImmediate(m_daytime);
                m_nighttime.SetActive(true);
            }
            else
            {
                DestroyImmediate(m_nighttime);
                m_daytime.SetActive(true);
            }

            base.Activate(room);

            Game.Instance.State = Game.GameState.None;

            mPeonCount = GameData.Instance.GetUpgradeValue(Upgrade.peon_count);

            // Spawn a peon at each of the markers
            foreach (var _marker in m_markers)
            {
                var entity = Game.Instance.Simulation.QuickSpawn(m_titlePeon, _marker);
                mPeons.Add(entity);
            }

            StartCoroutine(OpenTitlePopup());
            StartCoroutine(GetNewsDate());
            
            StartCoroutine(MoveCoroutine());
        }

        /// <summary>
        /// Waits m_playPopupDelay seconds before opening the title popup.
        /// </summary>
        private IEnumerator OpenTitlePopup()
        {
            yield return new WaitForSeconds(m_playPopupDelay);

            Game.Instance.PopupManager.CreatePopup(m_titlePopupPrefab, this, Entity.kNone, transform.position);
            // The EA popup appears only until SeenEAMessage has been set once.
            if (!GameData.Instance.SeenEAMessage)
            {
                Game.Instance.PopupManager.CreatePopup(m_eaPopupPrefab, this, Entity.kNone, transform.position);
                GameData.Instance.SeenEAMessage = true;
            }
        }

        private IEnumerator GetNewsDate()
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Get("https://news.example/game/"))
            {
                yield return webRequest.SendWebRequest();
                // On failure mNewsDate stays null, and News passes that value on to SetNewsDate.
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    Debug.Log(webRequest.error);
                }
                else
                {
                    mNewsDate = webRequest.GetResponseHeader("Last-Modified");
                }
            }
        }

        public void Play()
        {
            // With saved data a slot popup opens; otherwise play starts on slot 0 directly.
            if (GameData.Instance.HasValidSaveData())
	            Game.Instance.PopupManager.CreatePopup(m_playPopupPrefab, this, Entity.kNone, transform.position);

            else
                Play(0);
        }

        public void Continue(int slotIndex)
        {
            Play(slotIndex);
        }

        public void Options()
        {
            Game.Instance.PopupManager.CreatePopup(m_optionsPopupPrefab, null, Entity.kNone, transform.position);
        }

        public void News()
        {
            
            Game.Instance.PopupManager.CreatePopup(m_newsPopupPrefab, null, Entity.kNone, transform.position);
            GameData.Instance.SetNewsDate(mNewsDate);
        }

        public void Quit()
        {
            Application.Quit();
        }

        void Play(int slotIndex)
        {
            // A fresh seed is set first and replaced by the saved seed when the slot loads.
            Game.Instance.Simulation.MasterSeed = Rand.NewSeed;

            var zoneData = m_startingZone;
            PlayerCharacterData pcData = null;
            if (GameData.Instance.Load(slotIndex))
            {
                var autoSaveData = GameData.Instance.ActiveSaveData.AutoSaveData;
                Game.Instance.Simulation.MasterSeed = autoSaveData.seed;
                // A saved zone that cannot be found falls back to the game's starting zone.
                zoneData = GameData.Instance.GetZoneData(autoSaveData.zone) ?? Game.Instance.StartingZone;
                if (zoneData != Game.Instance.StartingZone)
                    Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadBegin, OnZoneLoadBegin);

                pcData = GameData.Instance.GetPCData(GameData.Instance.PeonID);
            }
            else
            {
                // New game: the head peon of the queue becomes the player character, and its guid
                // and palette color are stored.
                pcData = ((PlayerCharacterData)mPeons[0].Data);
                GameData.Instance.SetPeonID(pcData.guid);

                var paletteSource = mPeons[0].GetComponentInChildren<PeonPaletteSource>();
                GameData.Instance.SetPeonColor(paletteSource.Color);
            }

            if(pcData != null)
                FMODUnity.RuntimeManager.PlayOneShot(pcData.PlayAudio);

            StartCoroutine(PlayCoroutine(zoneData));

            Game.Instance.PopupManager.CloseAllPopups();
        }

        IEnumerator MoveCoroutine()
        {
            yield return new WaitForSeconds(1.0f);

            while(true)
            {
                // Spawn a new one every 1.35 seconds
                var entity = Game.Instance.Simulation.QuickSpawn(m_titlePeon, m_spawnMarker);
                mPeons.Add(entity);


                // Move all of the peons forward by one so they all stop moving and the head ones start moving
                for (int i = 0; i < mPeons.Count; ++i)
                {
                    var mover = mPeons[i].GetExtension<MoverExt>();
                    if (i == 0)
                    {
                        // The peon going to the mine has to use launch
                        mover.Launch(m_mineMarker.position, 3, 82f, false);
                        // Setting Filterable to false marks the launched peon for removal just
                        // below.
                        mPeons[i].Filterable = false;
                    }
                    else
                    {
                        mover.MoveTarget = m_markers[i - 1].position;
                    }
                }

                mPeons.RemoveAll(element => !element.Filterable);

                yield return new WaitForSeconds(1.35f);
            }
        }

        IEnumerator PlayCoroutine(ZoneData zoneData)
        {
            Game.Instance.AudioManager.PlayMusic(m_playAudio);
            Game.Instance.InputSystem.RemoveContext(0, GetComponent<InputContext>());

            // Zoom in
            Game.Instance.Simulation.CameraController.ZoomIn(m_zoomMarker.position, 3.0f, 2.0f);

            yield return new WaitForSeconds(1.0f);

            Game.Instance.Simulation.LoadZone(zoneData, Direction.Up);
            // Example: with peon_count at 10 when Activate ran and 4 peons queued now, 10 - 4 + 1
            // = 7 is stored.
            GameData.Instance.SetUpgradeValue(Upgrade.peon_count, mPeonCount - mPeons.Count + 1);
            GameData.Instance.IncrementUpgradeValue(Upgrade.play_count, 1);
        }

        void OnGUI()
        {
            if (Application.isPlaying && !SteamManager.Initialized)
            {
                // A 600 by 24 strip near the bottom of the screen; a mouse-up inside it opens the
                // forum page.
                var rect = new Rect(0, Screen.height - 30, 600, 24);
                if (Event.current.type == EventType.MouseUp && rect.Contains(Event.current.mousePosition))
                {
                    Application.OpenURL("https://steamcommunity.com/app/APP_ID/discussions/0/1634166237669310635/");
                }

                var style = new GUIStyle(GUI.skin.textArea);
                style.normal.textColor = Color.red;
                style.fontSize = 20;
                GUI.Label(rect, "Unable to initialize Steam!  Please check the forums for more info.", style);
            }
        }
    }
}
