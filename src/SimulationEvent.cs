/*
 * Message types the simulation fires for zone, room, entity, encounter, door, save and per-frame
 * changes. Each nested class calls the base constructor with its own EventType, so a listener
 * switching on Type can cast to the class of the same name and read its public fields.
 * Game.GameOver fires GameOver this way with the win flag. Several kinds carry no data at all.
 */
using System;

using UnityEngine;

namespace Landetor
{
    public abstract class SimulationEvent
    {
        public enum EventType
        {
            ZoneLoadBegin,
            ZoneLoadEnd,
            ZoneLoadComplete,
            ZoneUnloaded,
            RoomLoaded,
            RoomHotLoaded,
            RoomUnloaded,
            RoomChanged,
            EntityDestroyed,
            EntitySpawned,
            EntityDies,
            GameStart,
            GameOver,
            Custom,
            StatusEffectApplied,
            EncounterBegin,
            EncounterEnd,
            AutoSave,
            DoorOpening,
            DoorOpened,
            DoorClosing,
            DoorClosed,
            Tick,
            /// <summary>
            /// Count is 23 here. Members take implicit values in order, so adding one in the middle
            /// renumbers every member after it, Count included.
            /// </summary>
            Count
        }

        public SimulationEvent(EventType type)
        {
            Type = type;
        }

        public EventType Type;

        /// <summary>
        /// Each of the four zone events carries only the Zone it concerns.
        /// </summary>
        public class ZoneLoadBegin : SimulationEvent
        {
            public ZoneLoadBegin (Zone zone) : base (EventType.ZoneLoadBegin) { Zone = zone; }

            public Zone Zone;
        }

        public class ZoneLoadEnd : SimulationEvent
        {
            public ZoneLoadEnd (Zone zone) : base (EventType.ZoneLoadEnd) { Zone = zone; }

            public Zone Zone;
        }

        public class ZoneLoadComplete : SimulationEvent
        {
            public ZoneLoadComplete (Zone zone) : base (EventType.ZoneLoadComplete) { Zone = zone; }

            public Zone Zone;
        }

        public class ZoneUnloaded : SimulationEvent
        {
            public ZoneUnloaded (Zone zone) : base (EventType.ZoneUnloaded) { Zone = zone; }

            public Zone Zone;
        }

        public class RoomLoaded : SimulationEvent
        {
            public RoomLoaded (Room room) : base (EventType.RoomLoaded) { Room = room; }

            public Room Room;
        }

        /// <summary>
        /// Carries the same Room payload as RoomLoaded but is a distinct kind, so a listener
        /// matching one Type does not receive the other.
        /// </summary>
        public class RoomHotLoaded : SimulationEvent
        {
            public RoomHotLoaded (Room room) : base (EventType.RoomHotLoaded) { Room = room; }

            public Room Room;
        }

        /// <summary>
        /// Unlike the load events, this has no Room field, so a listener cannot learn from it which
        /// room went away.
        /// </summary>
        public class RoomUnloaded : SimulationEvent
        {
            public RoomUnloaded () : base (EventType.RoomUnloaded) { }
        }

        public class RoomChanged : SimulationEvent
        {
            /// <summary>
            /// The Direction is stored alongside the new Room.
            /// </summary>
            public RoomChanged (Room room, Direction direction) : base (EventType.RoomChanged) { Room = room; Direction = direction; }

            public Room Room;
            public Direction Direction;
        }

        public class EntityDestroyed : SimulationEvent
        {
            public EntityDestroyed (Entity target) : base (EventType.EntityDestroyed) { Target = target; }

            public Entity Target;
        }

        public class EntitySpawned : SimulationEvent
        {
            /// <summary>
            /// Vector3 is a struct, so Position is a copy taken at construction and does not follow
            /// the entity afterwards.
            /// </summary>
            public EntitySpawned (Entity target, Vector3 position) : base (EventType.EntitySpawned) { Target = target; Position = position; }

            public Entity Target;
            public Vector3 Position;
        }

        public class EntityDies : SimulationEvent
        {
            /// <summary>
            /// Entity is the one that died; Origin and Killer are separate fields, so a listener
            /// can tell them apart.
            /// </summary>
            public EntityDies (Entity entity, Entity origin, Entity killer) : base (EventType.EntityDies) { Entity = entity; Origin = origin; Killer = killer; }

            public Entity Entity;
            public Entity Origin;
            public Entity Killer;

        }

        public class GameStart : SimulationEvent
        {
            public GameStart () : base (EventType.GameStart) { }
        }

        public class GameOver : SimulationEvent
        {
            public GameOver (bool win) : base (EventType.GameOver) { Win = win; }

            public bool Win;
        }

        public class Custom : SimulationEvent
        {
            /// <summary>
            /// Identified only by Name; Data is typed as an Entity, not an arbitrary object.
            /// </summary>
            public Custom (string name, Entity source, Entity data) : base (EventType.Custom) { Name = name; Source = source; Data = data; }

            public string Name;
            public Entity Source;
            public Entity Data;
        }

        public class StatusEffectApplied : SimulationEvent
        {
            /// <summary>
            /// Carries both the StatusEffectExt and its StatusEffectData value for the Target.
            /// </summary>
            public StatusEffectApplied (Entity target, StatusEffectExt statusEffect, StatusEffectExt.StatusEffectData data) : base (EventType.StatusEffectApplied) { Target = target; StatusEffect = statusEffect; Data = data; }

            public Entity Target;
            public StatusEffectExt StatusEffect;
            public StatusEffectExt.StatusEffectData Data;
        }
        public class EncounterBegin : SimulationEvent
        {
            public EncounterBegin (Encounter encounter) : base (EventType.EncounterBegin) { Encounter = encounter; }

            public Encounter Encounter;
        }

        public class EncounterEnd : SimulationEvent
        {
            /// <summary>
            /// Unlike EncounterBegin, this names no encounter.
            /// </summary>
            public EncounterEnd () : base (EventType.EncounterEnd) { }
        }

        public class AutoSave : SimulationEvent
        {
            public AutoSave () : base (EventType.AutoSave) { }
        }

        public class DoorOpening : SimulationEvent
        {
            /// <summary>
            /// Door changes come as four kinds, each carrying only the door Entity.
            /// </summary>
            public DoorOpening (Entity door) : base (EventType.DoorOpening) { Door = door; }

            public Entity Door;
        }

        public class DoorOpened : SimulationEvent
        {
            public DoorOpened (Entity door) : base (EventType.DoorOpened) { Door = door; }

            public Entity Door;
        }

        public class DoorClosing : SimulationEvent
        {
            public DoorClosing (Entity door) : base (EventType.DoorClosing) { Door = door; }

            public Entity Door;
        }
        
        public class DoorClosed : SimulationEvent
        {
            public DoorClosed (Entity door) : base (EventType.DoorClosed) { Door = door; }

            public Entity Door;
        }

        public class Tick : SimulationEvent
        {
            /// <summary>
            /// FrameCount is whatever integer the caller passes in.
            /// </summary>
            public Tick (int frameCount) : base (EventType.Tick) { FrameCount = frameCount; }

            public int FrameCount;
        }
    }
}
