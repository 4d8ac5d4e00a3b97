/*
 * Keeps a grid-based minimap in step with the simulation's zone and room events. Initialize hides
 * the object, subscribes to the zone-load, room-change and hot-load events, and restores the saved
 * expanded mode. A zone load first destroys every cell and door widget, then creates one
 * MiniMapCell and one MiniMapDoors per room. Layout places each widget at its room's grid position
 * times CellSize and moves the container so the current room sits at its origin. Toggling the mode
 * doubles or restores both the panel size and the cell size, and saves the choice in GameData.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class MiniMap : MonoBehaviour
    {
        public enum ModeType
        {
            Normal,
            Expanded
        }

        [SerializeField]
        private float m_defaultSize = 216.0f;

        [SerializeField]
        private float m_cellSize = 36.0f;

        [SerializeField]
        private CanvasGroup m_content;

        [SerializeField]
        private CanvasGroup m_background;

        [SerializeField]
        private CanvasGroup m_zoneName;

        [SerializeField]
        private LocalizedText m_zoneNameText;

        [SerializeField]
        private Transform m_container;

        [SerializeField]
        private Transform m_cellContainer;

        [SerializeField]
        private Transform m_doorContainer;

        [SerializeField]
        private MiniMapCell m_cellPrefab;

        [SerializeField]
        private MiniMapDoors m_doorsPrefab;

        [FMODUnity.EventRef, SerializeField]
        private string m_toggleAudio;

        /// <summary>
        /// Maps the content alpha to the background alpha every frame.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_opacityCurve;

        public CanvasGroup CanvasGroup
        {
            get { return mCanvasGroup ?? (mCanvasGroup = GetComponent<CanvasGroup>()); }
        }
        private CanvasGroup mCanvasGroup;

        public RectTransform RectTransform
        {
            get { return mRectTransform ?? (mRectTransform = GetComponent<RectTransform>()); }
        }
        private RectTransform mRectTransform;

        public ModeType Mode { get; private set; } = ModeType.Normal;

        public float CellSize
        {
            // CellSize doubles in Expanded mode. With the default 36, cells are 36 units wide in
            // Normal and 72 in Expanded, matching the panel's growth from 216 to 432.
            get { return m_cellSize * ((Mode == ModeType.Expanded) ? 2 : 1); }
        }

        /// <summary>
        /// The two lists run in parallel: CreateCell adds one cell and one doors widget per room,
        /// so the entries at the same index belong to the same room.
        /// </summary>
        List<MiniMapCell> mMinimapCells = new List<MiniMapCell>();
        List<MiniMapDoors> mMinimapDoors = new List<MiniMapDoors>();

        public void Initialize()
        {
            gameObject.SetActive(false);

            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadBegin, OnZoneLoadBegin);
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadEnd, OnZoneLoadEnd);
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.RoomChanged, OnRoomChanged);
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.RoomHotLoaded, OnRoomHotLoaded);

            // Restores the saved expanded state. Normal needs no call because Mode already
            // defaults to it.
            if (GameData.Instance.MinimapExpanded)
            {
                SetMode(ModeType.Expanded);
            }
        }

        void Update()
        {
            // The content alpha follows the global opacity setting every frame. The background
            // alpha is derived from it through m_opacityCurve, so the two can fade at different
            // rates.
            m_content.alpha = GameData.Instance.Opacity;
            m_background.alpha = m_opacityCurve.Evaluate(m_content.alpha);
        }

        public void Toggle()
        {
            switch (Mode)
            {
                case ModeType.Normal:
                    SetMode(ModeType.Expanded);
                    break;

                case ModeType.Expanded:
                    SetMode(ModeType.Normal);
                    break;
            }

            FMODUnity.RuntimeManager.PlayOneShot(m_toggleAudio);
        }

        private void SetMode(ModeType mode)
        {
            // Mode must be set before Layout runs because CellSize reads it; setting it afterwards
            // would lay out the cells at the old scale.
            Mode = mode;

            // Saved so that the next Initialize can restore it.
            GameData.Instance.MinimapExpanded = (mode == ModeType.Expanded);

            switch (Mode)
            {
                case ModeType.Normal:
                    // Normal uses a 216 x 216 panel with the zone name shown, and Expanded uses
                    // 432 x 432 with the zone name hidden.
                    RectTransform.sizeDelta = Vector2.one * m_defaultSize;
                    m_zoneName.gameObject.SetActive(true);
                    Layout();
                    break;

                case ModeType.Expanded:
                    RectTransform.sizeDelta = Vector2.one * m_defaultSize * 2.0f;
                    m_zoneName.gameObject.SetActive(false);
                    Layout();
                    break;
            }
        }

        public void FadeIn()
        {
            // The fade starts only from fully transparent, so a call made while a fade is running
            // does nothing. The tween is a 0.5 second DOTween fade, and FadeOut below follows the
            // same rule from fully opaque.
            if (CanvasGroup.alpha == 0.0f)
            {
                CanvasGroup.DOFade(1.0f, 0.5f);
            }
        }

        public void FadeOut()
        {
            if (CanvasGroup.alpha == 1.0f)
            {
                CanvasGroup.DOFade(0.0f, 0.5f);
            }
        }

        private void OnZoneLoadBegin(SimulationEvent simEvent)
        {
            // The previous zone's widgets are destroyed here, before the new zone's rooms arrive
            // at ZoneLoadEnd.
            foreach (MiniMapCell cell in mMinimapCells)
            {
                Destroy(cell.gameObject);
            }
            mMinimapCells.Clear();

            foreach (MiniMapDoors door in mMinimapDoors)
            {
                Destroy(door.gameObject);
            }
            mMinimapDoors.Clear();
        }

        private void OnZoneLoadEnd(SimulationEvent simEvent)
        {
            // The event is cast to its concrete type. The handler relies on the simulation passing
            // a ZoneLoadEnd for this event type.
            SimulationEvent.ZoneLoadEnd zoneLoadEvent = simEvent as SimulationEvent.ZoneLoadEnd;

            foreach (Room room in zoneLoadEvent.Zone.Rooms)
            {
                CreateCell(room);
            }

            Layout();
        }

        private void OnRoomChanged(SimulationEvent simEvent)
        {
            SimulationEvent.RoomChanged roomEvent = simEvent as SimulationEvent.RoomChanged;

            // Tweens the container over 1 second so the new room's cell ends up at the container's
            // origin; a room at (2, -1) with CellSize 36 moves it to (-72, 36).
            m_container.DOLocalMove(new Vector3(-roomEvent.Room.Position.x * CellSize, -roomEvent.Room.Position.y * CellSize, 0.0f), 1.0f);

            // An encounter's zone name override is shown when it has one. Otherwise the zone's
            // localized name is shown with a one-based index, so index 0 reads as the name
            // followed by 1.
            if (roomEvent.Room.Encounter.ZoneNameOverride != Localizer.InvalidLocID)
            {
                m_zoneNameText.LocID = roomEvent.Room.Encounter.ZoneNameOverride;
            }
            else
            {
                ZoneData zoneData = Game.Instance.Simulation.Zone.Data;
                m_zoneNameText.Text = string.Format("{0} {1}", Localizer.instance.GetLocString(zoneData.DisplayName), zoneData.Index + 1);
            }
        }

        private void OnRoomHotLoaded(SimulationEvent simEvent)
        {
            SimulationEvent.RoomHotLoaded roomEvent = simEvent as SimulationEvent.RoomHotLoaded;

            // A room added after the zone has loaded gets its widgets here, and Layout then places
            // every widget again, the new pair included.
            CreateCell(roomEvent.Room);

            Layout();
        }

        private void CreateCell(Room room)
        {
            // Instantiated with worldPositionStays set to false so the prefab keeps its local
            // layout under the container; Layout sets the final position.
            MiniMapCell minimapCell = Instantiate<MiniMapCell>(m_cellPrefab, m_cellContainer, false);
            minimapCell.Initialize(room);
            mMinimapCells.Add(minimapCell);

            MiniMapDoors minimapDoors = Instantiate<MiniMapDoors>(m_doorsPrefab, m_doorContainer, false);
            // The doors widget receives its cell so it can reuse the cell's discovery and
            // sub-floor checks.
            minimapDoors.Initialize(room, minimapCell);
            mMinimapDoors.Add(minimapDoors);
        }

        private void Layout()
        {
            // Cells and doors use the same grid math: position (x, y) maps to (x * CellSize, y *
            // CellSize), and each widget is a square CellSize wide.
            foreach (MiniMapCell minimapCell in mMinimapCells)
            {
                RectTransform rt = minimapCell.GetComponent<RectTransform>();
                rt.localPosition = new Vector3(minimapCell.Position.x * CellSize, minimapCell.Position.y * CellSize, 0.0f);
                rt.sizeDelta = Vector2.one * CellSize;
            }

            foreach (MiniMapDoors minimapDoor in mMinimapDoors)
            {
                RectTransform rt = minimapDoor.GetComponent<RectTransform>();
                rt.localPosition = new Vector3(minimapDoor.Position.x * CellSize, minimapDoor.Position.y * CellSize, 0.0f);
                rt.sizeDelta = Vector2.one * CellSize;
            }

            // Centres the map on the current room at once, without a tween. This step is skipped
            // when there are no cells, such as just after the zone's widgets were cleared.
            if (mMinimapCells.Count > 0)
            {
                Room currentRoom = Game.Instance.Simulation.Zone.CurrentRoom;
                m_container.localPosition = new Vector3(-currentRoom.Position.x * CellSize, -currentRoom.Position.y * CellSize, 0.0f);
            }
        }
    }
}
