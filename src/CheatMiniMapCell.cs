/*
 * A minimap cell that overrides its discovery, visit, reveal and active-sub-floor flags to always
 * return true. Hovering shows a highlight object. Clicking warps into the cell's room, using the
 * first neighbor's direction, or Up when the room has no neighbors.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landetor
{
    public class CheatMiniMapCell : MiniMapCell, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [SerializeField]
        private GameObject m_hover;

        public override bool             Discovered        { get { return true; } }
        public override bool             Visited           { get { return true; } }
        public override bool             Revealed          { get { return true; } }
        public override bool             IsActiveSubFloor  { get { return true; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Warp to room
            foreach (var neighbor in mRoom.Neighbors)
            {
                // Only the first neighbor in enumeration order is used, and the return skips the
                // fallback warp below.
                Game.Instance.Simulation.Zone.Warp(mRoom, neighbor.Key);
                return;
            }

            // Reached only when the room's Neighbors collection is empty.
            Game.Instance.Simulation.Zone.Warp(mRoom, Direction.Up);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            m_hover.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_hover.SetActive(false);
        }
    }
}
