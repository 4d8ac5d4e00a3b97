/*
 * Action that warps the zone to a room in a given direction. The room is either the one containing
 * a target entity or the first room whose encounter carries a tag.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Warp : Action
    {
        [SerializeField]
        private SharedEntity m_target = null;
        [SerializeField]
        private SharedString m_encounterTag = null;
        [SerializeField]
        private Direction m_direction = Direction.Up;

        public override TaskStatus OnUpdate()
        {
            if (m_target != null && m_target.Value != null)
            {
                // Passing true includes inactive components. Unity returns the object's own
                // component first and then its ancestors' components.
                var rooms = m_target.Value.GetComponentsInParent<Room>(true);
                if(rooms.Length > 0)
                {
                    // Ok, we assume this entity is directly inside the room
                    // not protecting against the entity being nested multiple
                    // rooms deep, which may not be correct
                    Game.Instance.Simulation.Zone.Warp(rooms[0], m_direction);
                    return TaskStatus.Success;
                }
            }
            else if (!string.IsNullOrEmpty(m_encounterTag.Value))
            {
                // Rooms are checked in zone order, and the first match wins.
                foreach (var room in Game.Instance.Simulation.Zone.Rooms)
                {
                    if (room.Encounter.HasTag(m_encounterTag.Value))
                    {
                        Game.Instance.Simulation.Zone.Warp(room, m_direction);
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Failure;
        }
    }
}
