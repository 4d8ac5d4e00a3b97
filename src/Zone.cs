/*
 * Builds a zone from rooms, lays them out on a grid, links their doors and moves players and the
 * camera between rooms. Load applies the zone's lighting and gold settings, then LoadCoroutine
 * loads every room group through LoadRoomNames and places rooms with SetRoomPosition and CanMove,
 * retrying a random layout up to kLayoutRetryCount times. It then links neighbors, hands out set
 * pieces, extras and required spawns, calls LoadDoors and then Setup on every room, and enters the
 * start room. Room changes go through SetCurrentRoom, whose one-second camera tween re-centers the
 * zone and clears mMovingRooms. Move and Warp do nothing while mMovingRooms is set.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class Zone : MonoBehaviour
    {
        /// <summary>
        /// Pan lets the avatar, pet and camera tweens play over their full second. Warp and Instant
        /// complete them at once inside SetCurrentRoom. Warp also undissolves the camera and
        /// triggers the spawn or rise animation.
        /// </summary>
        public enum RoomMoveType
        {
            Pan,
            Warp,
            Instant,
        }

        /// <summary>
        /// Number of full Random layout attempts. If every attempt fails, the loop ends after its
        /// last reset and loading carries on with whatever the rooms then hold.
        /// </summary>
        private const int kLayoutRetryCount = 10;

        [SerializeField]
        private ZoneData m_data;

        /// <summary>
        /// Set from the start of a room change until the camera tween's OnComplete callback. Move
        /// and Warp refuse to start while it is true.
        /// </summary>
        private bool mMovingRooms;

        /// <summary>
        /// Rooms already placed in the current layout. When a room has no PreviousRoom,
        /// SetRoomPosition picks its anchor from this list. The list is static, so every Zone
        /// shares it. Each Random layout attempt clears it, and LoadRoomInternal appends to it.
        /// </summary>
        private static List<Room> sPositionedRooms = new List<Room>();
        private static List<Direction> sValidMoves = new List<Direction>();

        /// <summary>
        /// Avatar and pet tweens of the current room change, kept so that Warp and Instant moves
        /// can complete them at once. Cleared at the start of each change.
        /// </summary>
        private static List<Tweener> sTweens = new List<Tweener>();

        //
        // Properties
        //
        public List<Room> Rooms
        {
            // Filled in load order, with sequence rooms directly after their parent. PlaceExtra
            // shuffles this list in place, so after that step the order no longer reflects
            // loading.
            get;
        } = new List<Room>();

        public ZoneData Data
        {
            get
            {
                return m_data;
            }
            private set
            {
                m_data = value;               
            }
        }

        public Room CurrentRoom
        {
            get;
            private set;
        }

        /// <summary>
        /// Reset to null at the start of every load and set only through SetNextZoneOverride.
        /// </summary>
        public ZoneData NextZoneOverride
        {
            get;
            private set;
        }

        public bool MovingRooms => mMovingRooms;

        //
        // Methods
        //
        public void Initialize(ZoneData data)
        {
            // Works on a clone so that runtime changes never touch the source asset. The name is
            // copied back because Instantiate appends "(Clone)" to the copy's name.
            Data = Instantiate(data);
            Data.name = data.name;
        }

        public void Shutdown()
        {
            foreach (var room in Rooms)
            {
                room.Shutdown();
            }

            CurrentRoom = null;
        }

        public void Load(Direction direction, string hint)
        {
            // Current brightness starts at the zone's minimum, not its maximum.
            Game.Instance.Simulation.CameraController.LightView.Brightness = Data.MinBrightness;
            Game.Instance.Simulation.CameraController.LightView.MinBrightness = Data.MinBrightness;
            Game.Instance.Simulation.CameraController.LightView.MaxBrightness = Data.MaxBrightness;
            Game.Instance.Simulation.CameraController.SetClearColor(Data.CameraColor);
            Game.Instance.ResourceManager.BaseGoldKeepPercent = Data.BaseGoldKeepPercent;

            // Returns before any room exists. The coroutine signals the end of loading through
            // Simulation.OnZoneLoadEnd.
            StartCoroutine(LoadCoroutine(direction, hint));
        }

        public void LoadRoom(string name, string encounterTags, Entity entrance)
        {
            StartCoroutine(LoadRoomInternal(name, encounterTags, entrance));
        }

        /// <summary>
        /// Hot-loads one named room into an already loaded zone. PreviousRoom is not set here, so
        /// SetRoomPosition anchors the room on a room from sPositionedRooms. CurrentRoom must be
        /// non-null, because its transform becomes the spawn parent at the end.
        /// </summary>
        private IEnumerator LoadRoomInternal(string name, string encounterTags, Entity entrance)
        {
            yield return Game.Instance.RoomManager.LoadRoom(name);

            var room = Game.Instance.RoomManager.GetRoom(this, name);

            room.Initialize();

            room.EncounterTags = encounterTags;

            // A room whose encounter fails to load is destroyed before it joins Rooms, so no other
            // code ever sees it.
            if (room.LoadEncounter() == false)
            {
                Destroy(room.gameObject);
                yield break;
            }

            Rooms.Add(room);

            yield return room.LoadStage();

            // Only a room that is placed successfully joins sPositionedRooms and moves to its grid
            // cell. Each cell spans 32 units in x and 18 in z, so grid position (2,-1) becomes
            // local position (64,0,-18).
            if (SetRoomPosition(room))
            {
                sPositionedRooms.Add(room);

                room.transform.localPosition = new Vector3(room.Position.x * 32, 0, room.Position.y * 18);
            }

            room.LoadDoors();

            room.Setup();

            // Rooms.Count already includes this room, so the fifth room loaded gets SubFloor 5.
            room.Encounter.SubFloor = Rooms.Count;

            // The entrance and this room's StartPosition entity are linked to each other in both
            // directions.
            if (entrance != null)
            {
                var startPosition = room.GetComponentInChildren<StartPosition>();
                if (startPosition != null)
                {
                    var spawnEntity = startPosition.GetComponent<Entity>();
                    entrance.Link = spawnEntity;
                    spawnEntity.Link = entrance;
                }
            }

            Game.Instance.Simulation.SpawnParent = CurrentRoom.transform;
            Game.Instance.Simulation.OnRoomHotLoaded(room);
        }

        /// <summary>
        /// Walks the entries in order. Each loaded room becomes previousRoom for the next entry, so
        /// the entries form a chain. A failed chance roll, an unmet requirement or an encounter
        /// that fails to load ends this list. Later lists in other calls are still loaded. When
        /// sequence is true, previousRoom is always the parent room, never null.
        /// </summary>
        private IEnumerator LoadRoomNames(List<Room.RoomName> roomNames, Room previousRoom, bool sequence)
        {
            foreach (var roomName in roomNames)
            {
                if (!Rand.Chance(roomName.Chance))
                {
                    Debug.LogFormat("Skipping room [{0}]: Chance failed", roomName.Tags);
                    break;
                }

                bool requirementsMet = true;

                foreach (var requirement in roomName.Requirements)
                {
                    if (!requirement.Check())
                    {
                        Debug.LogFormat("Skipping room [{0}]: Requirements not met", roomName.Tags);
                        requirementsMet = false;
                        break;
                    }
                }

                if (!requirementsMet)
                {
                    yield break;
                }

                // Picks one of the entry's alternative names at random, then passes it through the
                // zone's room mapping before loading.
                var name = roomName.Names[Rand.Range(0, roomName.Names.Count)];

                name = Data.GetRoomMapping(name);

                yield return Game.Instance.RoomManager.LoadRoom(name);

                var room = Game.Instance.RoomManager.GetRoom(this, name);

                room.EncounterTags = roomName.Tags;
                room.Difficulty = roomName.Difficulty;
                room.BranchWeight = roomName.BranchWeight;
                room.PreviousRoom = previousRoom;
                room.Direction = roomName.Direction;

                room.Initialize();

                if (!room.LoadEncounter())
                {
                    Destroy(room.gameObject);
                    break;
                }

                Rooms.Add(room);

                foreach (var doorCost in roomName.DoorCosts)
                {
                    room.Encounter.AddDoorCost(doorCost);
                }

                yield return room.LoadStage();

                // Sequence rooms are marked Secluded, which keeps them out of secret-door linking
                // later. They share their parent's SubFloor.
                if (sequence)
                {
                    room.Secluded = true;
                    room.Encounter.SubFloor = previousRoom.Encounter.SubFloor;
                }

                // Recursing here loads a room's whole sequence depth-first, before the next entry
                // of this list.
                if (room.Encounter.Sequence.RoomNames.Count > 0)
                {
                    yield return LoadRoomNames(room.Encounter.Sequence.RoomNames, room, true);
                }

                // Branches are keyed by the entry's Direction, which may be None. CanMove treats a
                // None key as "any cardinal direction".
                if (previousRoom != null)
                {
                    previousRoom.Branches[roomName.Direction] = room;
                }

                previousRoom = room;
            }
        }

        /// <summary>
        /// Each group starts with no previous room, so the first room of every group is placed
        /// against the rooms already in sPositionedRooms.
        /// </summary>
        private IEnumerator LoadRooms()
        {
            foreach (var roomGroup in Data.RoomGroups)
            {
                yield return LoadRoomNames(roomGroup.RoomNames, null, false);
            }
        }

        private IEnumerator LoadCoroutine(Direction direction, string hint)
        {
            float startTime = Time.realtimeSinceStartup;

            // The Rand calls inside this block run within a Layout-state Rand.Scope. The scope
            // ends at the closing brace, before the timing log and OnZoneLoadEnd.
            using (var scope = new Rand.Scope(Rand.StateType.Layout))
            {
                Game.Instance.FxManager.ClearFX();
                Game.Instance.PopupManager.CloseAllPopupsNow();
                SpriteBlaster.instance.ClearAllDebris();

                Encounter.ClearSeen();

                NextZoneOverride = null;

                yield return LoadRooms();

                // Default start room. This throws if no room loaded, for example when the first
                // entry's chance roll fails.
                var currentRoom = Rooms[0];

                switch (Data.LayoutType)
                {
                    case ZoneData.ZoneLayoutType.Random:
                        // Each attempt seeds the layout with Rooms[0] at its current Position. It
                        // then places the other rooms in list order and abandons the attempt at
                        // the first room that cannot be placed.
                        for (int layoutIndex = 0; layoutIndex < kLayoutRetryCount; ++layoutIndex)
                        {
                            foreach (var room in Rooms)
                            {
                                room.Neighbors.Clear();
                            }

                            sPositionedRooms.Clear();

                            sPositionedRooms.Add(currentRoom);

                            for (int roomIndex = 1; roomIndex < Rooms.Count; ++roomIndex)
                            {
                                if (!SetRoomPosition(Rooms[roomIndex]))
                                {
                                    break;
                                }

                                sPositionedRooms.Add(Rooms[roomIndex]);
                            }

                            // The attempt succeeds only when every room found a cell.
                            if (sPositionedRooms.Count == Rooms.Count)
                            {
                                break;
                            }

                            Debug.LogError("Layout failed, trying again!");

                            // If we get here it failed to layout, on the next try reset everything and
                            // start over.
                            Encounter.ClearSeen();

                            // Before the next attempt, each encounter is reloaded and each
                            // position is reset to the origin, so every attempt starts from the
                            // same grid state.
                            foreach (var room in Rooms)
                            {
                                room.ReloadEncounter();
                                room.Position = Vector2Int.zero;
                            }
                        }

                        break;
                    case ZoneData.ZoneLayoutType.Fixed:
                        // In a Fixed layout, positions come from the data, and rooms are linked
                        // wherever a room occupies the adjacent cell. Because both rooms of a pair
                        // visit each other, both directions of each link get set.
                        foreach (var room in Rooms)
                        {
                            foreach (var cardinal in DirectionExtensions.kCardinalDirections)
                            {
                                var next = GetRoom(GetRoomPosition(room.Position, cardinal));
                                if (next != null)
                                {
                                    room.Neighbors[cardinal] = next;
                                }
                            }
                        }
                        break;
                }

                // Converts grid positions to local positions using the same 32 by 18 cell size.
                // When several rooms carry the hint tag, the last one in list order becomes the
                // start room. An empty hint keeps Rooms[0].
                foreach (var room in Rooms)
                {
                    room.transform.localPosition = new Vector3(room.Position.x * 32, 0, room.Position.y * 18);
                    if (!string.IsNullOrEmpty(hint))
                    {
                        if (room.Encounter.HasTag(hint))
                        {
                            currentRoom = room;
                        }
                    }
                }

                // Adds links on top of those made during placement. A non-secluded secret room
                // links both ways to every valid adjacent room that is not secluded and whose door
                // type is not None, Hidden or Crystal. Normal rooms link to adjacent normal rooms
                // only when a Connectivity roll passes. A pair can be rolled once from each side,
                // so it gets more than one chance to connect.
                foreach (var room in Rooms)
                {
                    if (!room.Secluded && room.Encounter.DoorType == DoorExt.DoorType.Secret)
                    {
                        foreach (var cardinal in DirectionExtensions.kCardinalDirections)
                        {
                            var neighbor = GetRoom(GetRoomPosition(room.Position, cardinal));
                            if (neighbor != null && room.IsValidNeighbor(neighbor, cardinal) && neighbor.Encounter.DoorType != DoorExt.DoorType.None && neighbor.Encounter.DoorType != DoorExt.DoorType.Hidden && neighbor.Encounter.DoorType != DoorExt.DoorType.Crystal && !neighbor.Secluded)
                            {
                                room.Neighbors[cardinal] = neighbor;
                                neighbor.Neighbors[cardinal.Opposite()] = room;
                            }
                        }
                    }

                    if (room.Encounter.DoorType == DoorExt.DoorType.Normal)
                    {
                        foreach (var cardinal in DirectionExtensions.kCardinalDirections)
                        {
                            var neighbor = GetRoom(GetRoomPosition(room.Position, cardinal));

                            if (neighbor != null && neighbor.Encounter.DoorType == DoorExt.DoorType.Normal && room.IsValidNeighbor(neighbor, cardinal) && Rand.Chance(Data.Connectivity))
                            {
                                room.Neighbors[cardinal] = neighbor;
                                neighbor.Neighbors[cardinal.Opposite()] = room;
                            }
                        }
                    }
                }

                // Set pieces go only to rooms whose AutoSpawn includes SetPieces. Extras and
                // resources both go to rooms flagged for Extras.
                foreach (var extra in Data.SetPieces)
                {
                    PlaceExtra(extra, Encounter.AutoSpawnType.SetPieces);
                }

                foreach (var extra in Data.Extras)
                {
                    PlaceExtra(extra, Encounter.AutoSpawnType.Extras);
                }

                foreach (var extra in Data.Resources)
                {
                    PlaceExtra(extra, Encounter.AutoSpawnType.Extras);
                }

                // Each RequireExt spawns its table, but the position callback never places
                // anything directly. It registers the spawn data as an extra in a chosen room and
                // returns false. RandomRoom picks a shuffled eligible room other than the
                // requirement's own. If no room qualifies, nothing is added.
                foreach (var room in Rooms)
                {
                    foreach (var requirement in room.GetComponentsInChildren<RequireExt>(true))
                    {
                        requirement.SpawnTable.Spawn(delegate (Spawner.SpawnData spawnData, out Vector3 position, out Transform parent)
                        {
                            Room location = null;
                            if (requirement.Location == RequireExt.SpawnLocation.RandomRoom)
                            {
                                var eligibleRooms = new List<Room>(Rooms);

                                eligibleRooms.Shuffle();

                                location = eligibleRooms.Find(delegate (Room element)
                                {
                                    return (element.Encounter.AutoSpawn & Encounter.AutoSpawnType.Extras) != 0 && element != room;
                                });
                            }
                            else if (requirement.Location == RequireExt.SpawnLocation.SameRoom)
                            {
                                location = room;
                            }

                            if (location != null)
                            {
                                location.AddExtra(spawnData);
                            }

                            position = Vector3.zero;
                            parent = null;

                            return false;
                        },
                        delegate (Spawnable spawnable)
                        {
                            // When the table reports a spawned Entity, it is linked to the
                            // requirement's entity in both directions.
                            if (spawnable is Entity)
                            {
                                var spawnEntity = spawnable as Entity;
                                requirement.Entity.Link = spawnEntity;
                                spawnEntity.Link = requirement.Entity;
                            }
                        }, null);
                    }
                }

                // Doors load only after all neighbor links and extras are final, and Setup runs
                // only after every room has loaded its doors.
                foreach (var room in Rooms)
                {
                    room.LoadDoors();
                }

                foreach (var room in Rooms)
                {
                    room.Setup();
                }

                // Instant completes every tween inside SetCurrentRoom, so the start room is fully
                // entered before the load-end notice is started.
                SetCurrentRoom(RoomMoveType.Instant, currentRoom, direction);
            }

            Debug.LogFormat("Loading took {0}s", Time.realtimeSinceStartup - startTime);

            StartCoroutine(Game.Instance.Simulation.OnZoneLoadEnd(this, direction));
        }

        /// <summary>
        /// Hands each spawn entry to the first room, in a freshly shuffled order, whose AutoSpawn
        /// matches the mask. The callback returns false, so nothing spawns directly. An entry is
        /// dropped if no room matches. This shuffles Rooms itself in place.
        /// </summary>
        private void PlaceExtra(Spawner.SpawnTable extra, Encounter.AutoSpawnType autoSpawnMask)
        {
            extra.Spawn(delegate (Spawner.SpawnData spawnData, out Vector3 position, out Transform parent)
            {
                Rooms.Shuffle();
                foreach (var room in Rooms)
                {
                    if ((room.Encounter.AutoSpawn & autoSpawnMask) != 0)
                    {
                        if (autoSpawnMask == Encounter.AutoSpawnType.SetPieces)
                        {
                            room.AddSetPiece(spawnData);
                        }
                        else
                        {
                            room.AddExtra(spawnData);
                        }

                        break;
                    }
                }

                position = Vector3.zero;
                parent = null;

                return false;
            },
            delegate (Spawnable spawnable)
            {

            }, null);
        }

        /// <summary>
        /// Linear search that returns the first room at the cell, or null if the cell is empty.
        /// </summary>
        private Room GetRoom(Vector2Int position)
        {
            return Rooms.Find(delegate (Room element)
            {
                return element.Position == position;
            });
        }

        /// <summary>
        /// North is +y on the grid. Directions other than the four cardinals return the position
        /// unchanged. For example, (1,1) stepping East gives (2,1).
        /// </summary>
        private Vector2Int GetRoomPosition(Vector2Int position, Direction direction)
        {
            switch (direction)
            {
                case Direction.North:
                    return position + Vector2Int.up;
                case Direction.South:
                    return position + Vector2Int.down;
                case Direction.East:
                    return position + Vector2Int.right;
                case Direction.West:
                    return position + Vector2Int.left;
            }

            return position;
        }

        /// <summary>
        /// Returns true and links the room to the cell it stepped from when a direction was chosen.
        /// A chained room starts on its PreviousRoom's cell and steps in its fixed Direction, or in
        /// a random cardinal direction if it has none. Other rooms try anchors from
        /// sPositionedRooms. On failure, Position is left on the last anchor tried.
        /// </summary>
        private bool SetRoomPosition(Room room)
        {
            List<Direction> validMoves = new List<Direction>(DirectionExtensions.kCardinalDirections);

            Direction chosenDirection = Direction.None;

            if (room.PreviousRoom != null)
            {
                room.Position = room.PreviousRoom.Position;

                chosenDirection = room.Direction;

                if (chosenDirection != Direction.None)
                {
                    // A fixed direction is never swapped for another. If CanMove rejects it,
                    // placement fails.
                    if (CanMove(room, chosenDirection, room.Position))
                    {
                        room.Move(chosenDirection);
                    }
                    else
                    {
                        chosenDirection = Direction.None;
                    }
                }
                else
                {
                    validMoves.Shuffle();

                    foreach (var direction in validMoves)
                    {
                        if (CanMove(room, direction, room.Position))
                        {
                            chosenDirection = direction;
                            room.Move(chosenDirection);
                            break;
                        }
                    }
                }
            }
            else
            {
                var givenOrder = new List<Room>(sPositionedRooms);

                // Rooms without a visible door try every placed room as an anchor, in random
                // order, and take the first free direction found.
                if (room.Encounter.DoorType == DoorExt.DoorType.None || room.Encounter.DoorType == DoorExt.DoorType.Hidden)
                {
                    givenOrder.Shuffle();

                    foreach (var placedRoom in givenOrder)
                    {
                        room.Position = placedRoom.Position;
                        validMoves.Shuffle();

                        foreach (var direction in validMoves)
                        {
                            if (CanMove(room, direction, room.Position))
                            {
                                chosenDirection = direction;
                                room.Move(chosenDirection);
                                break;
                            }
                        }

                        if (chosenDirection != Direction.None)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Rooms with doors only use anchors with a nonzero BranchWeight. Anchors are
                    // drawn by weight, and each one drawn is removed, whether it fits or not.
                    givenOrder.RemoveAll(delegate (Room element)
                    {
                        return element.BranchWeight == 0;
                    });

                    while (chosenDirection == Direction.None && givenOrder.Count > 0)
                    {
                        if (Rand.GetWeightedElement(givenOrder, out Room placedRoom))
                        {
                            room.Position = placedRoom.Position;
                            validMoves.Shuffle();

                            foreach (var direction in validMoves)
                            {
                                // The anchor itself must also accept the new room as a neighbor in
                                // that direction.
                                if (placedRoom.IsValidNeighbor(room, direction) && CanMove(room, direction, room.Position))
                                {
                                    chosenDirection = direction;
                                    room.Move(chosenDirection);
                                    break;
                                }
                            }

                            givenOrder.Remove(placedRoom);
                        }
                    }
                }
            }

            if (chosenDirection != Direction.None)
            {
                // None and Hidden door rooms are placed next to their anchor but get no link to
                // it.
                if (room.Encounter.DoorType != DoorExt.DoorType.None && room.Encounter.DoorType != DoorExt.DoorType.Hidden)
                {
                    var opposite = chosenDirection.Opposite();

                    var neighbor = GetRoom(GetRoomPosition(room.Position, opposite));
                    if (neighbor != null)
                    {
                        neighbor.Neighbors[chosenDirection] = room;
                        room.Neighbors[opposite] = neighbor;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// True when stepping from position toward direction lands on an empty cell and every
        /// branch of the room can also be placed from that cell, checked recursively. A branch
        /// keyed None passes if any one cardinal direction works. A room with no branches needs
        /// only the empty cell, because 0 equals 0. Branches are checked independently of each
        /// other.
        /// </summary>
        public bool CanMove(Room room, Direction direction, Vector2Int position)
        {
            if (room.PreviousRoom != null && room.PreviousRoom.IsValidNeighbor(room, direction) == false)
            {
                return false;
            }

            position = GetRoomPosition(position, direction);

            if (GetRoom(position) == null)
            {
                int countValidDirections = 0;

                foreach (var branch in room.Branches)
                {
                    if (branch.Key != Direction.None)
                    {
                        if (CanMove(branch.Value, branch.Key, position))
                        {
                            ++countValidDirections;
                        }
                    }
                    else
                    {
                        foreach (var dir in DirectionExtensions.kCardinalDirections)
                        {
                            if (CanMove(branch.Value, dir, position))
                            {
                                ++countValidDirections;
                                break;
                            }
                        }
                    }
                }

                return countValidDirections == room.Branches.Count;
            }

            return false;
        }

        /// <summary>
        /// Ignored while a move is running or when the target is already current. The flag is set
        /// before the coroutine starts, so a second call in the same frame is rejected.
        /// </summary>
        public void Warp(Room room, Direction direction, Vector3? position = null)
        {
            if (mMovingRooms == false && room != CurrentRoom)
            {
                mMovingRooms = true;
                StartCoroutine(WarpCoroutine(room, direction, position));
            }
        }

        private IEnumerator WarpCoroutine(Room room, Direction direction, Vector3? position)
        {
            Game.Instance.Simulation.Pause();
            Game.Instance.Simulation.CameraController.CameraFX.Dissolve(CameraFX.DissolveType.Dissolve);

            // Realtime wait, so the one-second dissolve still runs while the simulation is paused.
            yield return new WaitForSecondsRealtime(1.0f);

            SetCurrentRoom(RoomMoveType.Warp, room, direction, position);
            Game.Instance.Simulation.Unpause();
        }

        /// <summary>
        /// The direction is flipped for the new room, so moving East enters through the new room's
        /// West start position. CurrentRoom must be non-null.
        /// </summary>
        public void Move(Direction direction, RoomMoveType moveType)
        {
            if (mMovingRooms == false)
            {
                if (CurrentRoom.Neighbors.TryGetValue(direction, out Room room))
                {
                    if (room != CurrentRoom)
                    {
                        mMovingRooms = true;
                        SetCurrentRoom(moveType, room, direction.Opposite());
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the room is already current. The avatar target is chosen in this
        /// order: the explicit position, else the start position for the entry direction, else the
        /// room's centre. For Pan, Up and Down keep the avatar's x and y and take only z from the
        /// spawn point. East and West take only x. Other directions use the whole spawn point.
        /// </summary>
        public void SetCurrentRoom(RoomMoveType moveType, Room room, Direction direction, Vector3? position = null)
        {
            if (CurrentRoom != room)
            {
                mMovingRooms = true;

                sTweens.Clear();

                Game.Instance.PopupManager.CloseAllPopupsNow();
                Game.Instance.Simulation.Pause();

                for (int i = 0; i < Game.Instance.Simulation.PlayerCount; ++i)
                {
                    var player = Game.Instance.Simulation.GetPlayerByIndex(i);
                    if (player.Avatar != null)
                    {
                        Vector3 target = position.HasValue ? position.Value : room.transform.position;

                        if (position.HasValue == false)
                        {
                            var startPosition = room.GetStartPosition(direction);
                            if (startPosition != null)
                            {
                                target = startPosition.GetLocalSpawnPosition(i);

                                if (moveType == RoomMoveType.Pan)
                                {
                                    target = startPosition.GetSpawnPosition(i);

                                    switch (direction)
                                    {
                                        case Direction.Up:
                                        case Direction.Down:
                                            target = new Vector3(player.Avatar.Position.x, player.Avatar.Position.y, target.z);
                                            break;
                                        case Direction.East:
                                        case Direction.West:
                                            target = new Vector3(target.x, player.Avatar.Position.y, player.Avatar.Position.z);
                                            break;
                                    }
                                }
                            }
                        }

                        sTweens.Add(player.Avatar.transform.DOMove(target, 1.0f).SetEase(Ease.InOutSine));

                        var owner = player.Avatar.GetExtension<PetOwnerExt>();
                        if (owner != null)
                        {
                            foreach (var slot in owner.PetSlots)
                            {
                                if (slot.pet != null)
                                {
                                    sTweens.Add(slot.pet.transform.DOMove(target, 1.0f).SetEase(Ease.InOutSine));
                                }
                            }
                        }
                    }
                }

                // Captured for the callback, because CurrentRoom is reassigned below before the
                // callback runs.
                var previousRoom = CurrentRoom;

                Game.Instance.Simulation.CameraController.MoveDirection = direction.Opposite();
                Game.Instance.Simulation.CameraController.Mode = CameraController.CameraMode.Free;

                // The callback re-centers the world: the camera returns to the origin and the zone
                // is offset by the room's negative local position. A room at local (32,0,18) moves
                // the zone to (-32,0,-18), which puts the room at the origin. It runs after
                // CurrentRoom is assigned in every mode.
                var tween = Game.Instance.Simulation.CameraController.transform.DOMove(room.transform.position, 1.0f).SetEase(Ease.InOutSine).OnComplete(delegate ()
                {
                    SpriteBlaster.instance.ClearAllDebris();

                    Game.Instance.Simulation.CameraController.transform.position = Vector3.zero;
                    transform.position = -room.transform.localPosition;

                    Game.Instance.Simulation.CameraController.Mode = CameraController.CameraMode.Follow;
                    if (moveType == RoomMoveType.Warp)
                    {
                        Game.Instance.Simulation.CameraController.CameraFX.Dissolve(CameraFX.DissolveType.Undissolve);
                    }

                    if (previousRoom != null)
                    {
                        foreach (var player in Game.Instance.Simulation.Players)
                        {
                            if (player.Avatar != null)
                            {
                                var mover = player.Avatar.GetExtension<MoverExt>();
                                if (mover != null)
                                {
                                    // Clear any jump emitter for the host only to avoid parenting issues.
                                    // The guests will always retain it until they enter a door and move to the next room properly.
                                    mover.JumpEmitter.Clear();
                                }

                                if (moveType == RoomMoveType.Warp)
                                {
                                    switch (direction)
                                    {
                                        case Direction.Up:
                                            player.Avatar.SetAnimationTrigger("spawn");
                                            break;
                                        case Direction.Down:
                                            player.Avatar.SetAnimationTrigger("rise");
                                            break;
                                    }
                                }
                                else
                                {
                                    // Pan moves the avatars in the old frame, so they are shifted
                                    // by the difference between the two rooms' offsets to stay in
                                    // place once the zone is re-centered. Pets get the same shift.
                                    player.Avatar.transform.position -= room.transform.localPosition - previousRoom.transform.localPosition;

                                    var owner = player.Avatar.GetExtension<PetOwnerExt>();
                                    if (owner != null)
                                    {
                                        foreach (var slot in owner.PetSlots)
                                        {
                                            if (slot.pet != null)
                                            {
                                                slot.pet.transform.position -= room.transform.localPosition - previousRoom.transform.localPosition;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The room that was left is deactivated only after the players have been
                        // moved out of it.
                        previousRoom.Deactivate();
                        Game.Instance.FxManager.ClearFX();
                    }

                    Game.Instance.Simulation.Unpause();

                    Game.Instance.Simulation.CameraController.MoveDirection = Direction.None;

                    // The nav mesh is rebuilt after re-centering. Clearing the flag last is what
                    // lets Move and Warp accept the next request.
                    Game.Instance.Simulation.RebuildNavMeshNow();
                    mMovingRooms = false;
                });

                CurrentRoom = room;
                Game.Instance.Simulation.OnCurrentRoomChanged(room, direction);

                // Complete jumps each tween to its end value. For the camera tween, it also runs
                // the OnComplete callback synchronously, so Warp and Instant finish the whole room
                // change within this call.
                if (moveType == RoomMoveType.Warp || moveType == RoomMoveType.Instant)
                {
                    tween.Complete();

                    foreach (var mtween in sTweens)
                    {
                        mtween.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Stored until the next Load resets it to null.
        /// </summary>
        public void SetNextZoneOverride(ZoneData zoneData)
        {
            NextZoneOverride = zoneData;
        }
    }
}
