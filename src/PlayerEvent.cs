/*
 * Message types for changes to a player. The base holds the event kind and the SimulationPlayer
 * concerned. Each nested subclass fixes its kind, and the avatar spawn and destroy events also
 * carry the avatar Entity. Listeners can switch on Type and cast to the matching nested class.
 */
using System;

namespace Landetor
{
    public abstract class PlayerEvent
    {
        public enum EventType
        {
            SpawnsAvatar,
            DestroysAvatar,
            ChangesController,
            RemapsHotkeys,
            /// <summary>
            /// Count is 4, one past the last real kind. EventType values are implicit, so inserting
            /// a kind renumbers every later one.
            /// </summary>
            Count
        };

        public PlayerEvent (EventType type, SimulationPlayer player) { Type = type; Player = player; }

        public EventType Type;
        public SimulationPlayer Player;

        /// <summary>
        /// Fields are public and writable, so a listener can replace Avatar or Player after the
        /// event is built.
        /// </summary>
        public class SpawnsAvatar : PlayerEvent
        {
            public SpawnsAvatar (SimulationPlayer player, Entity avatar) : base (EventType.SpawnsAvatar, player)
            {
                Avatar = avatar;
            }

            public Entity Avatar;
        }

        public class DestroysAvatar : PlayerEvent
        {
            public DestroysAvatar (SimulationPlayer player, Entity avatar) : base (EventType.DestroysAvatar, player)
            {
                Avatar = avatar;
            }

            public Entity Avatar;
        }

        public class ChangesController : PlayerEvent
        {
            public ChangesController (SimulationPlayer player) : base (EventType.ChangesController, player)
            {
            }
        }

        public class RemapsHotkeys : PlayerEvent
        {
            public RemapsHotkeys (SimulationPlayer player) : base (EventType.RemapsHotkeys, player)
            {
            }
        }
    }
}
