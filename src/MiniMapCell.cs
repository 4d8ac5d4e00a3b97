/*
 * Draws one room on the minimap and refreshes it every frame. Initialize stores the room, records
 * the cell's starting size and caches the four door loaders. Update shows the cell only when the
 * room is discovered or the map is revealed, and only when the room is on the current sub-floor. A
 * visible cell takes its frame and fill sprites from the layout entry matching its set of exits,
 * colors its fill by current, visited or discovered state, and shows the encounter icon plus as
 * many map-hint indicators as the cell's size allows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class MiniMapCell : MonoBehaviour
    {
        [Serializable]
        public class LayoutData
        {
            /// <summary>
            /// The set of exits, as Direction flags, that this entry's sprites draw. Update tests
            /// it for equality, so each combination of exits needs its own entry.
            /// </summary>
            public Direction exits = 0;

            public Sprite frameSprite;
            public Sprite frameSpriteLarge;

            public Sprite fillSprite;
            public Sprite fillSpriteLarge;
        }

        [Serializable]
        public class IconData
        {
            /// <summary>
            /// The indicator shows when any of these flags is set in the room's MapHint.
            /// </summary>
            [EnumFlags]
            public Room.MapHintType hint;

            public GameObject indicator;
        }

        [SerializeField]
        protected GameObject m_content;

        [SerializeField]
        protected Image m_fill;

        [SerializeField]
        protected Image m_frame;

        [SerializeField]
        protected Color m_currentColor;

        [SerializeField]
        protected Color m_visitedColor;

        [SerializeField]
        protected Color m_discoveredColor;

        [SerializeField]
        protected Image m_icon;

        [SerializeField]
        private List<LayoutData> m_layout;

        [SerializeField]
        protected List<IconData> m_icons;

        public RectTransform RectTransform
        {
            get { return mRectTransform ?? (mRectTransform = GetComponent<RectTransform>()); }
        }
        private RectTransform mRectTransform;

        protected Room mRoom;

        /// <summary>
        /// The squared size at Initialize, used as a baseline: a larger current size means the cell
        /// has been enlarged, as in expanded mode, and then large sprites and more hint icons are
        /// used.
        /// </summary>
        private float mSizeMagnitude;
        
        private DoorLoader mNorthDoor;
        private DoorLoader mSouthDoor;
        private DoorLoader mEastDoor;
        private DoorLoader mWestDoor;

        public virtual Vector2Int Position
        {
            get { return mRoom.Position; }
        }

        public virtual bool Discovered
        {
            get { return mRoom.Discovered; }
        }

        public virtual bool Visited
        {
            get { return mRoom.Visited; }
        }

        public virtual bool Revealed
        {
            // Any level of the map_revealed upgrade reveals every room, whether discovered or not.
            get { return GameData.Instance.GetUpgradeValue(Upgrade.map_revealed) > 0; }
        }

        public virtual bool IsActiveSubFloor
        {
            get
            {
                if (mRoom == null)
                {
                    return false;
                }

                // Compares this room's sub-floor with the current room's, so cells on other
                // sub-floors stay hidden.
                return mRoom.Encounter.SubFloor == Game.Instance.Simulation.Zone.CurrentRoom.Encounter.SubFloor;
            }
        }

        public void Initialize(Room room)
        {
            mRoom = room;
            // When called from MiniMap's CreateCell, this runs before Layout resizes the cell, so
            // the baseline is the prefab's size.
            mSizeMagnitude = RectTransform.sizeDelta.sqrMagnitude;

            mNorthDoor = room.GetDoorLoader(Direction.North);
            mSouthDoor = room.GetDoorLoader(Direction.South);
            mEastDoor = room.GetDoorLoader(Direction.East);
            mWestDoor = room.GetDoorLoader(Direction.West);

            // Runs once straight away so the cell is correct before its first frame.
            Update();
        }

        void OnRectTransformDimensionsChange()
        {
        }

        void Update()
        {
            m_content.SetActive((Discovered || Revealed) && IsActiveSubFloor);
            if (m_content.activeSelf)
            {
                // Doors of type None or Secret add no exit, so a hidden passage does not show as
                // an opening; a normal north door and a secret east door give just North.
                Direction exits = Direction.None;

                if (mNorthDoor != null)
                {
                    if (mNorthDoor.Type != DoorExt.DoorType.None && mNorthDoor.Type != DoorExt.DoorType.Secret)
                    {
                        exits |= Direction.North;
                    }
                }

                if (mSouthDoor != null)
                {
                    if (mSouthDoor.Type != DoorExt.DoorType.None && mSouthDoor.Type != DoorExt.DoorType.Secret)
                    {
                        exits |= Direction.South;
                    }
                }

                if (mEastDoor != null)
                {
                    if (mEastDoor.Type != DoorExt.DoorType.None && mEastDoor.Type != DoorExt.DoorType.Secret)
                    {
                        exits |= Direction.East;
                    }
                }

                if (mWestDoor != null)
                {
                    if (mWestDoor.Type != DoorExt.DoorType.None && mWestDoor.Type != DoorExt.DoorType.Secret)
                    {
                        exits |= Direction.West;
                    }
                }

                // The first layout entry whose exits equal the set is used. With no match, the
                // sprites stay as they were.
                foreach (LayoutData layout in m_layout)
                {
                    if (layout.exits == exits)
                    {
                        // Squared magnitudes are compared, which avoids a square root. The large
                        // sprites apply only when the cell is bigger than it was at Initialize.
                        m_frame.sprite = (RectTransform.sizeDelta.sqrMagnitude > mSizeMagnitude) ? layout.frameSpriteLarge : layout.frameSprite;
                        m_fill.sprite = (RectTransform.sizeDelta.sqrMagnitude > mSizeMagnitude) ? layout.fillSpriteLarge : layout.fillSprite;
                        break;
                    }
                }

                // The order of priority is current room, then visited, then discovered or
                // revealed. For a visible cell the last branch always holds, so the fill color is
                // always set.
                if (Game.Instance.Simulation.Zone.CurrentRoom == mRoom)
                {
                    m_fill.color = m_currentColor;
                }
                else if (Visited)
                {
                    m_fill.color = m_visitedColor;
                }
                else if (Discovered || Revealed)
                {
                    m_fill.color = m_discoveredColor;
                }
                
                m_icon.sprite = mRoom.Encounter.Icon;
                m_icon.gameObject.SetActive((Discovered || Revealed) && mRoom.Encounter.Icon != null);

                // Counts how many hint indicators may show: at the starting size, 1 without an
                // encounter icon and 0 with one; when enlarged, 4 without and 3 with. An enlarged
                // cell with an icon and five matching hints shows the first three in m_icons
                // order.
                int iconSupport = m_icon.gameObject.activeSelf ? 0 : 1;
                if (RectTransform.sizeDelta.sqrMagnitude > mSizeMagnitude)
                {
                    iconSupport = m_icon.gameObject.activeSelf ? 3 : 4;
                }

                foreach (IconData iconData in m_icons)
                {
                    if ((iconData.hint & mRoom.MapHint) != 0)
                    {
                        // The post-decrement uses a slot only if one is left, and entries that
                        // don't match the room's hints use none.
                        if (iconSupport-- > 0)
                        {
                            iconData.indicator.SetActive(true);
                            continue;
                        }
                    }

                    // Reached both by hints that don't match and by matches beyond the allowance.
                    iconData.indicator.SetActive(false);
                }
            }
        }
    }
}
