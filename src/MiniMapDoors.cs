/*
 * Draws door icons on the four sides of one room's minimap cell. It takes its visibility from its
 * MiniMapCell, so the two appear and hide together. Each frame, each side's image is set from its
 * door entity: the MapExt icon first, then, for a door that is not free, the icon for its primary
 * cost resource; otherwise the image is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class MiniMapDoors : MonoBehaviour
    {
        [Serializable]
        public class DoorIconData
        {
            /// <summary>
            /// The resource a door must cost for this entry's icon to be used; it is matched
            /// against the door's primary cost resource.
            /// </summary>
            [ResourceRef]
            public ResourceData cost;

            public Sprite icon;
        }

        [SerializeField]
        private GameObject m_content;

        [SerializeField]
        private Image m_northDoor;

        [SerializeField]
        private Image m_southDoor;

        [SerializeField]
        private Image m_eastDoor;

        [SerializeField]
        private Image m_westDoor;

        [SerializeField]
        private List<DoorIconData> m_doorData;

        private Room mRoom;

        private MiniMapCell mCell;

        private DoorLoader mNorthDoor;
        private DoorLoader mSouthDoor;
        private DoorLoader mEastDoor;
        private DoorLoader mWestDoor;

        public virtual Vector2Int Position
        {
            get { return mRoom.Position; }
        }

        public void Initialize(Room room, MiniMapCell cell)
        {
            mRoom = room;
            mCell = cell;

            mNorthDoor = room.GetDoorLoader(Direction.North);
            mSouthDoor = room.GetDoorLoader(Direction.South);
            mEastDoor = room.GetDoorLoader(Direction.East);
            mWestDoor = room.GetDoorLoader(Direction.West);

            Update();
        }

        void Update()
        {
            // Uses the cell's checks, so doors show exactly when their cell does.
            m_content.SetActive((mCell.Discovered || mCell.Revealed) && mCell.IsActiveSubFloor);
            if (m_content.activeSelf)
            {
                SetDoorIcon(m_northDoor, mNorthDoor);
                SetDoorIcon(m_southDoor, mSouthDoor);
                SetDoorIcon(m_eastDoor, mEastDoor);
                SetDoorIcon(m_westDoor, mWestDoor);
            }
        }

        void SetDoorIcon(Image doorImage, DoorLoader doorLoader)
        {
            // A missing loader, or a loader with no door, falls through to hiding the image.
            if (doorLoader != null && doorLoader.Door != null)
            {
                MapExt mapExt = doorLoader.Door.Entity.GetExtension<MapExt>();
                // A map icon takes precedence over any cost icon.
                if (mapExt != null)
                {
                    doorImage.enabled = true;
                    doorImage.sprite = mapExt.Icon;
                    return;
                }

                CostExt costExt = doorLoader.Door.Entity.GetExtension<CostExt>();
                if (costExt != null && !costExt.IsFree)
                {
                    // The first entry whose resource matches is used; a paid door whose resource
                    // has no entry shows nothing.
                    foreach (DoorIconData doorData in m_doorData)
                    {
                        if (doorData.cost == costExt.PrimaryCostResource)
                        {
                            doorImage.enabled = true;
                            doorImage.sprite = doorData.icon;
                            return;
                        }
                    }
                }
            }

            doorImage.enabled = false;
        }
    }
}
