/*
 * Describes one room's encounter: the filters that decide where it may be used, its door setup,
 * its tags and its enemy spawning. CheckEncounter decides whether an encounter may fill a room,
 * using the previous room's exits, the stage, the requirements and a static list of seen GUIDs.
 * Initialize then applies tags, may reroll the door type, marks the encounter seen and bumps its
 * upgrade counter, which Reload takes back. Activate binds the room, spawns enemies against a
 * difficulty budget and calls LateUpdate, which then runs each frame to close doors while
 * door-blocking Team2 entities exist, reopen them when none remain, and fire Complete at most once
 * per activation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Landetor
{
    /// <summary>
    /// ExecuteInEditMode lets LateUpdate run in the editor as well, which is why it checks
    /// Application.isPlaying; the required Grid means the Grid property's GetComponent always finds
    /// one.
    /// </summary>
    [RequireComponent(typeof(Grid)), ExecuteInEditMode]
	public class Encounter : MonoBehaviour
    {
        /// <summary>
        /// Bit flags, one per category; m_autoSpawn defaults to -1, which sets every bit, so all
        /// categories stay on until unticked.
        /// </summary>
        public enum AutoSpawnType
        {
            Ornaments = 1 << 0,
            Props = 1 << 1,
            Water = 1 << 2,
            Rewards = 1 << 3,
            Extras = 1 << 4,
            SetPieces = 1 << 5
        }

        /// <summary>
        /// Unity stores a serialized enum field as its number, so renumbering these would remap
        /// existing MapHint values.
        /// </summary>
        public enum MapHintType
        {
            None = 0,
            Begin = 1,
            End = 2,
            Treasure = 3,
            Shop = 4,
            Secret = 5,
            OpenTreasure = 6,
            Special = 7,
            BlackRabbit = 8,
            Hoodie = 9,
            Altar = 10,
            Hidden = 11,
            Demon = 12,
        }

        public delegate void CompleteDelegate(Encounter encounter);

        /// <summary>
        /// Tuning for one difficulty, looked up by Room.Difficulty; Activate rolls enemySpawnChance
        /// to decide whether enemies spawn and adds difficultyAdjustment to the zone difficulty to
        /// form the spawn budget.
        /// </summary>
        [Serializable]
        public class DifficultyData
        {
            public Room.DifficultyType difficulty;
            [Range(0, 1)]
            public float enemySpawnChance;
            [Range(0, 5)]
            public int hazardCount;
            [Range(-10, 10)]
            public int difficultyAdjustment;

            public DifficultyData(Room.DifficultyType difficulty, float enemySpawnChance, int hazardCount, int difficultyAdjustment)
            {
                this.difficulty = difficulty;
                this.enemySpawnChance = enemySpawnChance;
                this.hazardCount = hazardCount;
                this.difficultyAdjustment = difficultyAdjustment;
            }
        }

        /// <summary>
        /// Door type for one direction; GetDoorType uses the first entry whose direction equals the
        /// one asked for.
        /// </summary>
        [Serializable]
        public class DoorTypeOverrideData
        {
            public Direction direction;
            public DoorExt.DoorType doorType;
        }

        /// <summary>
        /// Entry for the weighted pick in Initialize, which may replace m_doorType with the picked
        /// entry's type.
        /// </summary>
        [Serializable]
        public class WeightedDoorType : IWeighted
        {
            public int weight;
            public DoorExt.DoorType doorType;

            public int Weight { get { return weight; } }
        }

        /// <summary>
        /// GUIDs of every encounter initialized since the last ClearSeen, shared by all encounters;
        /// SetSeen adds without checking, so an ID can appear twice, which Seen tolerates because
        /// it only tests Contains.
        /// </summary>
        private static List<string> sSeenIDs = new List<string>();

        public static void SetSeen(Encounter encounter)
        {
            sSeenIDs.Add(encounter.GUID);
        }

        public static void ClearSeen()
        {
            sSeenIDs = new List<string>();
        }

        /// <summary>
        /// Returns false for null, when the previous room's encounter has no open opposing exit
        /// pair with this one, when the stage differs and NoStageRequirement is off, when
        /// requirements fail, or when a non-repeatable encounter was already seen; otherwise true.
        /// </summary>
        public static bool CheckEncounter(Encounter encounter, Room room)
        {
            if (encounter == null)
                return false;

            // A room with no previous room skips the neighbor test.
            if (room.PreviousRoom != null && !room.PreviousRoom.Encounter.AllowNeighbor(encounter))
                return false;

            if (!encounter.NoStageRequirement && room.Stage != encounter.Stage)
                return false;

            if (!encounter.CheckRequirements())
                return false;

            if (!encounter.Repeatable && encounter.Seen())
                return false;

            return true;
        }

        [SerializeField, HideInInspector]
        private EncounterGroup m_encounterGroup;
        public EncounterGroup EncounterGroup { get { return m_encounterGroup; } set { m_encounterGroup = value; } }

        [SerializeField, GUID]
        private string m_guid;
        public string GUID { get { return m_guid; } }

        [SerializeField]
        private bool m_noStageRequirement;
        public bool NoStageRequirement { get { return m_noStageRequirement; } }

        [SerializeField, Stage]
        private string m_stage;
        public string Stage { get { return m_stage; } }

        [SerializeField, FMODUnity.EventRef]
        private string m_theme;
        /// <summary>
        /// Setting Theme starts that music at once through the AudioManager; assigning the field in
        /// the inspector does not.
        /// </summary>
        public string Theme { get { return m_theme; } set { m_theme = value; Game.Instance.AudioManager.PlayMusic(m_theme); } }

        [SerializeField]
        private LocID m_zoneNameOverride;
        public LocID ZoneNameOverride { get { return m_zoneNameOverride; } }

        [SerializeField]
        private bool m_repeatable;
        public bool Repeatable { get { return m_repeatable; } }

        [SerializeField]
        private bool m_dynamicPosition;
        public bool DynamicPosition { get { return m_dynamicPosition; } }

        [SerializeField]
        private Sprite m_icon;
        public Sprite Icon { get { return m_icon; } set { m_icon = value; } }

        [SerializeField]
        private MapHintType m_mapHint;
        public MapHintType MapHint { get { return m_mapHint; } set { m_mapHint = value; } }

        [SerializeField, EnumFlags]
        private AutoSpawnType m_autoSpawn = (AutoSpawnType)(-1);
        public AutoSpawnType AutoSpawn { get { return m_autoSpawn; } }

        [SerializeField]
        private int m_subFloor;
        public int SubFloor { get { return m_subFloor; } set { m_subFloor = value; } }

        /// <summary>
        /// Initialize adds one to this upgrade and Reload subtracts one, so the value balances only
        /// when the two calls are paired.
        /// </summary>
        [SerializeField, Upgrade, Tooltip("This upgrade will be automatically incremented as soon as this Encounter is initialized")]
        private string m_upgrade;

        [Header("Rich Presence")]
        [SerializeField]
        private LocID m_richPresenceLocIDOverride;
        public LocID RichPresenceLocIDOverride { get { return m_richPresenceLocIDOverride; } }

        [SerializeField]
        private string m_richPresenceImageTagOverride;
        public string RichPresenceImageTagOverride { get { return m_richPresenceImageTagOverride; } }

        /// <summary>
        /// Runtime tag set filled by Initialize; HasTag also consults m_initialTags, so an initial
        /// tag still counts after RemoveTag.
        /// </summary>
        [BehaviorProperty, TagList]
        public HashSet<string> Tags { get; private set; } = new HashSet<string>();
        [SerializeField]
        private List<Tag> m_initialTags;
        public List<Tag> InitialTags { get { return m_initialTags; } }

        [SerializeField]
        private ZoneData.RoomGroup m_sequence;
        public ZoneData.RoomGroup Sequence { get { return m_sequence; } }

        [SerializeField]
        private Direction m_prohibitedExits;
        public Direction ProhibitedExits { get { return m_prohibitedExits; } }

        [SerializeField]
        private List<WeightedDoorType> m_weightedDoorTypes;

        [SerializeField]
        private DoorExt.DoorType m_doorType = DoorExt.DoorType.Normal;
        public DoorExt.DoorType DoorType { get { return m_doorType; } }

        [SerializeField]
        private List<ResourceManager.Resource> m_doorCosts;
        public List<ResourceManager.Resource> DoorCosts { get { return m_doorCosts; } }

        [SerializeField]
        private List<ResourceManager.WeightedResource> m_weightedDoorCosts;
        public List<ResourceManager.WeightedResource> WeightedDoorCosts { get { return m_weightedDoorCosts; } }

        [SerializeField, CostModifierKey]
        private List<string> m_doorCostModifierKeys;
        public List<string> DoorCostModifierKeys { get { return m_doorCostModifierKeys; } }

        [SerializeField]
        private List<DoorTypeOverrideData> m_doorTypeOverrides;

        /// <summary>
        /// Defaults: Easy spawns enemies half the time with no hazards, Medium 75% of the time with
        /// one, Hard always with two; none adjust the budget.
        /// </summary>
        [SerializeField]
        private List<DifficultyData> m_difficulties = new List<DifficultyData>() {
            new DifficultyData(Room.DifficultyType.Easy, 0.5f, 0, 0),
            new DifficultyData(Room.DifficultyType.Medium, 0.75f, 1, 0),
            new DifficultyData(Room.DifficultyType.Hard, 1f, 2, 0)
        };
        public List<DifficultyData> Difficulties { get { return m_difficulties; } }

        [SerializeField]
        private List<Entity> m_enemies;
        [SerializeField]
        private List<Entity> m_prohibitedEnemies;

        [SerializeField]
        private List<Requirement> m_requirements;

        [SerializeField]
        private List<Spawner.WeightedSpawnTable> m_endSpawnTables;
        public List<Spawner.WeightedSpawnTable> EndSpawnTables { get { return m_endSpawnTables; } }

        [SerializeField]
        private List<Spawner.WeightedSpawnTable> m_neighborSpawnTables;
        public List<Spawner.WeightedSpawnTable> NeighborSpawnTables { get { return m_neighborSpawnTables; } }

        public CompleteDelegate OnComplete { get; set; }
        /// <summary>
        /// Reads mRoom, so it needs Activate to have set the room; a difficulty with no entry gives
        /// 0.
        /// </summary>
        public float EnemyChance { get { var settings = m_difficulties.Find(element => element.difficulty == mRoom.Difficulty); return (settings != null) ? settings.enemySpawnChance : 0; } }

        private Grid mGrid;
        public Grid Grid { get { return mGrid ?? (mGrid = GetComponent<Grid>()); } }

        /// <summary>
        /// Door blocker count from the last check; LateUpdate acts only when the fresh count
        /// differs from it.
        /// </summary>
        private int mDoorBlockerCount = 0;
        /// <summary>
        /// Keeps OnComplete to a single call; Activate resets it.
        /// </summary>
        private bool mComplete = false;

        protected Room mRoom;

        /// <summary>
        /// Tags come first, then the door-type reroll, then SetSeen, so the encounter counts as
        /// seen on every Initialize. Encounter group tags are a comma list with each piece trimmed,
        /// so "a, b" adds "a" and "b".
        /// </summary>
        public void Initialize()
        {
            foreach (var tag in m_initialTags)
                AddTag(tag.Value);

            if (m_encounterGroup != null)
            {
                foreach (var tag in m_encounterGroup.Tags.Split(','))
                    AddTag(tag.Trim());
            }

            // When no weighted entry is picked, the serialized m_doorType stays.
            if(Rand.GetWeightedElement(m_weightedDoorTypes, out var wDoorType))
                m_doorType = wDoorType.doorType;

            SetSeen(this);

            if (!string.IsNullOrEmpty(m_upgrade))
                GameData.Instance.IncrementUpgradeValue(m_upgrade, 1);
        }

        protected virtual void Update()
        {

        }

        public void Reload()
        {
            if (!string.IsNullOrEmpty(m_upgrade))
                GameData.Instance.IncrementUpgradeValue(m_upgrade, -1);
        }

        /// <summary>
        /// Example: an override for North set to Locked makes GetDoorType(North) return Locked
        /// while other directions return m_doorType; matching is by equality, so a query with
        /// combined flags matches only an override with exactly those flags.
        /// </summary>
        public DoorExt.DoorType GetDoorType(Direction direction)
        {
            var overrideData = m_doorTypeOverrides.Find(element => element.direction == direction);
            return (overrideData != null) ? overrideData.doorType : m_doorType;
        }

        public void AddTag(string tag)
        {
            Tags.Add(tag);
        }

        public void RemoveTag(string tag)
        {
            Tags.Remove(tag);
        }

        /// <summary>
        /// Checks the runtime set first, then the serialized initial tags by value.
        /// </summary>
        public bool HasTag(string tag)
        {
            if (Tags.Contains(tag))
                return true;

            foreach(var initialTag in m_initialTags)
            {
                if (initialTag.Value == tag)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Each added cost first sets the door to Locked, and Rock wins only when the list now
        /// holds just this one-bomb cost. Example: adding 1 bomb to an empty list gives Rock;
        /// adding any second cost afterwards gives Locked again.
        /// </summary>
        public void AddDoorCost(ResourceManager.Resource cost)
        {
            m_doorCosts.Add(cost);
            // if Encounter only has one lockedCost and it's 1 bomb, make the door rock type
            m_doorType = DoorExt.DoorType.Locked;
            if (cost.Data == GameData.Instance.BombResource && cost.Amount == 1 && m_doorCosts.Count == 1)
                m_doorType = DoorExt.DoorType.Rock;
        }

        public bool CheckRequirements()
        {
            return Requirement.CheckAll(m_requirements);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so each line is one pair: this side's exit open and
        /// the neighbor's opposite exit open, and one open pair is enough. Example: if this
        /// prohibits all but East and the neighbor all but West, the East/West line returns true;
        /// if both allow only North, no line matches and the result is false.
        /// </summary>
        public bool AllowNeighbor(Encounter neighbor)
        {
            if ((ProhibitedExits & Direction.North) == 0 && (neighbor.ProhibitedExits & Direction.South) == 0 || 
                (ProhibitedExits & Direction.South) == 0 && (neighbor.ProhibitedExits & Direction.North) == 0 ||
                (ProhibitedExits & Direction.East) == 0 && (neighbor.ProhibitedExits & Direction.West) == 0 ||
                (ProhibitedExits & Direction.West) == 0 && (neighbor.ProhibitedExits & Direction.East) == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Masks the given flags against the prohibited exits; when several flags are passed, all
        /// must be allowed.
        /// </summary>
        public bool AllowNeighbor(Direction direction)
        {
            return (direction & m_prohibitedExits) == 0;
        }

        /// <summary>
        /// A second call does nothing until Activate resets mComplete; an override that skips base
        /// bypasses this guard.
        /// </summary>
        public virtual void Complete()
        {
            if(!mComplete)
            {
                mComplete = true;

                if (OnComplete != null)
                    OnComplete(this);
            }
        }

        public virtual void Activate(Room room)
        {
            mRoom = room;
            mComplete = false;

            var settings = m_difficulties.Find(element => element.difficulty == mRoom.Difficulty);
            // The Chance and Range rolls inside this block run under the Layout random state
            // scope.
            using (Rand.Scope scope = new Rand.Scope(Rand.StateType.Layout))
            {
                if (settings != null && Rand.Chance(settings.enemySpawnChance))
                {
                    var zoneData = Game.Instance.Simulation.Zone.Data;
                    // Candidates are this encounter's own enemy list when it has one, otherwise
                    // the zone's; prohibited enemies are then removed from either.
                    List<Entity> possible = new List<Entity>(m_enemies.Count > 0 ? m_enemies : zoneData.Enemies);
                    possible.RemoveAll(element => m_prohibitedEnemies.Contains(element));
                    if(possible.Count > 0)
                    {
                        // The first shuffled candidate sets the combo: the first mask in
                        // GameData.EnemyCombos that shares a type bit with it. If none does,
                        // enemyCombo stays 0 and the filter below removes every candidate, so
                        // nothing spawns.
                        possible.Shuffle();
                        var enemyCombo = (EnemyData.EnemyType)0;
                        foreach (EnemyData.EnemyType enemyType in GameData.Instance.EnemyCombos)
                        {
                            if ((((EnemyData)possible[0].Data).Type & enemyType) != 0)
                            {
                                enemyCombo = enemyType;
                                break;
                            }
                        }

                        possible.RemoveAll(element => (((EnemyData)element.Data).Type & enemyCombo) == 0);

                        // Number of distinct enemy entries to spawn, capped by the zone's enemy
                        // type count.
                        var totalSpawnCount = Math.Min(possible.Count, zoneData.GetEnemyTypeCount());
                        if(totalSpawnCount > 0)
                        {
                            possible.Shuffle();
                            var selectedPossible = new List<Entity>();
                            foreach(var entity in possible)
                            {
                                var data = (EnemyData)entity.Data;
                                // When only one entry is wanted, entries that cannot be solo are
                                // skipped.
                                if(totalSpawnCount == 1 && !data.CanBeSolo)
                                    continue;

                                if ((data.Type & enemyCombo) != 0 || enemyCombo == (EnemyData.EnemyType)0)
                                {
                                    selectedPossible.Add(entity);
                                    // XOR clears the bits this type shares with the mask and sets
                                    // any it lacks, so later picks must cover what remains; once
                                    // the mask reaches 0, any entry is accepted. Example: with
                                    // combo A|B, picking a type-A entry leaves mask B, so the next
                                    // pick must have B.
                                    enemyCombo ^= data.Type;
                                }

                                if (selectedPossible.Count == totalSpawnCount)
                                    break;
                            }

                            if (selectedPossible.Count > 0)
                            {
                                // Difficulty budget. Each selected entry spawns once and its cost
                                // is subtracted, so the budget may go negative; needed counts
                                // spawns per entry and stays index-aligned with selectedPossible.
                                var diff = zoneData.Difficulty + settings.difficultyAdjustment;
                                var needed = new List<int>(new int[selectedPossible.Count]);
                                for (int i = 0; i < selectedPossible.Count; ++i)
                                {
                                    var entity = selectedPossible[i];
                                    EnemyData data = (EnemyData)entity.Data;
                                    var dif = data.GetDifficulty(Game.Instance.Mode);
                                    room.Spawner.Spawn(entity, room.Grid);
                                    diff -= dif;
                                    ++needed[i];
                                }

                                // Spends what remains at random: an entry that costs more than is
                                // left, or that has reached a nonzero MaxPerEncounter, is dropped
                                // from both lists. Example: budget 10 with costs 3 and 4 leaves 3
                                // after the first pass; picking the 4 drops it, and picking the 3
                                // spawns another and ends at 0.
                                while (diff > 0 && selectedPossible.Count > 0)
                                {
                                    int index = Rand.Range(0, selectedPossible.Count);
                                    var entity = selectedPossible[index];
                                    EnemyData data = (EnemyData)entity.Data;
                                    var dif = data.GetDifficulty(Game.Instance.Mode);
                                    if (dif > diff || (data.MaxPerEncounter > 0 && data.MaxPerEncounter == needed[index]))
                                    {
                                        selectedPossible.RemoveAt(index);
                                        needed.RemoveAt(index);
                                    }
                                    else
                                    {
                                        room.Spawner.Spawn(selectedPossible[index], room.Grid);
                                        diff -= dif;
                                        ++needed[index];
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Runs the door check right after spawning, without waiting for Unity's next
            // LateUpdate.
            LateUpdate();
        }

        private void LateUpdate()
        {
            // Acts only in play mode and only while this is the zone's current room.
            if(Application.isPlaying && Game.Instance.Simulation.Zone.CurrentRoom == mRoom)
            {
                var _count = 0;
                for(int i = 0; i < Game.Instance.Simulation.Team2.Count; ++i)
                {
                    var entity = Game.Instance.Simulation.Team2[i];
                    _count += entity.DoorBlocker ? 1 : 0;
                }

                // Because only a change triggers doors, a room whose count stays 0 from the start
                // never opens doors or completes from here.
                if (mDoorBlockerCount != _count)
                {
                    mDoorBlockerCount = _count;
                    if (mDoorBlockerCount > 0)
                    {
                        mRoom.CloseDoors();
                    }
                    else if (mDoorBlockerCount == 0)
                    {
                        mRoom.OpenDoors();
                        Complete();
                    }
                }

                // Checked every frame: the minimap fades out while blockers remain and autohide is
                // on, and fades in otherwise.
                if (GameData.Instance.AutohideMinimap && mDoorBlockerCount > 0)
                    Game.Instance.Hud.MiniMap.FadeOut();
                else
                    Game.Instance.Hud.MiniMap.FadeIn();
            }
        }

        /// <summary>
        /// True when this GUID was recorded since the last ClearSeen.
        /// </summary>
        public bool Seen()
        {
            return sSeenIDs.Contains(GUID);
        }
    }
}
