/*
 * Builds and runs one room of a map laid out on an integer grid: it picks an encounter, sets door
 * types and costs from neighboring rooms, fills itself through grids and spawners, and pulls
 * players and constrained entities back to walkable ground while its doors are closed. Calls
 * depend on each other: LoadDoors and Setup read Encounter and each neighbor's Encounter, so
 * encounters must be loaded first. GetDoorLoader and PostActivate read the list LoadDoors fills,
 * and Activate's first-visit work runs only until PostActivate counts the first visit. Three
 * static buffers are shared by every Room. RoomLoader starts an additive scene load by name, and
 * SetPiece prepares its own children in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace Landetor
{
    /// <summary>
    /// ExecuteInEditMode makes Update and the gizmo callbacks run in the editor as well, which is
    /// why Update checks Application.isPlaying before touching the simulation.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Grid), typeof(Spawner))]
    public class Room : MonoBehaviour, IWeighted
    {
        [Serializable]
        public class RoomName
        {
#pragma warning disable 0649
            [SerializeField, Room]
            private List<string> m_names;
            [SerializeField]
            private int m_weight;
            [SerializeField, Range(0.0f, 1.0f)]
            private float m_chance = 1.0f;
            [SerializeField]
            private string m_tags;
            [SerializeField]
            private DifficultyType m_difficulty;
            [SerializeField]
            private Direction m_direction;
            [SerializeField]
            private int m_branchWeight = 1;
            [SerializeField]
            private List<Requirement> m_requirements;
            [SerializeField]
            private List<ResourceManager.Resource> m_doorCosts;
#pragma warning restore 0649

            public List<string> Names { get { return m_names; } }
            public int Weight { get { return m_weight; } }
            public float Chance { get { return m_chance; } }
            public string Tags { get { return m_tags; } }
            public DifficultyType Difficulty { get { return m_difficulty; } }
            public Direction Direction { get { return m_direction; } }
            public int BranchWeight { get { return m_branchWeight; } }
            public List<Requirement> Requirements { get { return m_requirements; } }
            public List<ResourceManager.Resource> DoorCosts { get { return m_doorCosts; } }
        }

        /// <summary>
        /// Each value is a distinct power of two, so several hints combine in one MapHint; for
        /// example Chest | Key is 1 + 32 = 33.
        /// </summary>
        [Flags]
        public enum MapHintType
        {
            None        = 0,
            Chest       = 1,
            Altar       = 2,
            Relic       = 4,
            Potion      = 8,
            Food        = 16,
            Key         = 32,
            Bomb        = 64,
            Talisman    = 128,
            ArmorShard  = 256,
            Blessing    = 512,
            Crawlspace  = 1024
        }

        public enum DifficultyType
        {
            Easy,
            Medium,
            Hard
        }

        public enum DoorStateType
        {
            Open,
            Closed
        }

        /// <summary>
        /// Drawn by OnDrawGizmos as the x and z extent of a flat wire box centred on the room.
        /// </summary>
        public Vector2 Size { get { return m_size; } }

        public Dictionary<Direction, Room> Branches { get; set; } = new Dictionary<Direction, Room>();

        /// <summary>
        /// Integer cell of this room in the map layout; Move shifts it by one cell.
        /// </summary>
        public Vector2Int Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        public Vector3 StartPosition { get; private set; }

        /// <summary>
        /// North adds (0,1), so (2,3) becomes (2,4); South, East and West subtract y, add x and
        /// subtract x. Direction.None, or any value that is not exactly one of these four, leaves
        /// Position unchanged.
        /// </summary>
        public void Move(Direction direction)
        {
            switch (direction)
            {
                case Direction.North:
                    Position += Vector2Int.up;
                    break;
                case Direction.South:
                    Position += Vector2Int.down;
                    break;
                case Direction.East:
                    Position += Vector2Int.right;
                    break;
                case Direction.West:
                    Position += Vector2Int.left;
                    break;
            }
        }

        /// <summary>
        /// Returns the first loader whose Direction equals the argument exactly, or null if none
        /// does; mDoorLoaders is set only by LoadDoors, so that must run first.
        /// </summary>
        public DoorLoader GetDoorLoader(Direction direction)
        {
            return mDoorLoaders.Find(element => { return element.Direction == direction; });
        }

        /// <summary>
        /// Neighbors, not Branches, is what LoadDoors, Setup and Activate read.
        /// </summary>
        public Dictionary<Direction, Room> Neighbors { get { return mNeighbors; } }

        public MapHintType MapHint { get; set; }
        public bool Secluded { get; set; }
        public bool Discovered { get; set; }
        public bool Visited { get; set; }
        /// <summary>
        /// Changed only by OpenDoors and CloseDoors; it starts as Open, the enum's zero value, so
        /// Update leaves entities alone until CloseDoors is called.
        /// </summary>
        public DoorStateType DoorState { get; private set; }
        public string EncounterTags { get; set; }
        public DifficultyType Difficulty { get; set; }
        public Encounter Encounter { get; private set; }

        public bool RefractionEnabled { get { return m_refractionEnabled; } }
        public string Stage { get { return m_stage; } }
        public int BranchWeight { get; set; }
        public Room PreviousRoom { get; set; }
        public Direction Direction { get; set; }
        public HazardExt[] Hazards { get; private set; }

        /// <summary>
        /// Stays zero until the first PostActivate; Activate runs before PostActivate, so on the
        /// first entry both methods see zero and do their first-visit work.
        /// </summary>
        protected int mVisitCount;

        /// <summary>
        /// True only when LoadEncounter fell back to the EncounterManager; an encounter chosen from
        /// a child EncounterGroup leaves it false, and ReloadEncounter then does nothing.
        /// </summary>
        protected bool mCanReloadEncounter;

        [SerializeField]
        private Vector2 m_size = new Vector2(32, 18);
        [SerializeField]
        private Vector2Int m_position = Vector2Int.zero;
        [SerializeField]
        private bool m_refractionEnabled;
        [SerializeField, Stage]
        private string m_stage;
        /// <summary>
        /// Update tests player and constrained entity positions against these bounds with Contains.
        /// </summary>
        [SerializeField]
        private Bounds m_playableBounds;
        /// <summary>
        /// Ornament, water and prop spawners run in Setup only when the encounter's AutoSpawn flags
        /// include the matching bit.
        /// </summary>
        [SerializeField]
        private List<Spawner> m_ornamentSpawners;
        [SerializeField]
        private List<Spawner> m_waterSpawners;
        [SerializeField]
        private List<Spawner> m_propSpawners;
        /// <summary>
        /// Hazard spawners are picked at random in Setup, as many times as the difficulty's hazard
        /// count allows.
        /// </summary>
        [SerializeField]
        private List<Spawner> m_hazardSpawners;

        /// <summary>
        /// Loaded in Initialize or built by GenerateFloorMesh; used by the selected-gizmo drawing
        /// and by GetRandomPosition.
        /// </summary>
        protected Mesh mFloorMesh;
        protected List<DoorLoader> mDoorLoaders;

        /// <summary>
        /// Queued by AddSetPiece and AddExtra and placed by Spawn during Setup, set pieces before
        /// the hazards and extras after them.
        /// </summary>
        protected List<Spawner.SpawnData> mSetPieces = new List<Spawner.SpawnData>();
        protected List<Spawner.SpawnData> mExtras = new List<Spawner.SpawnData>();

        protected Dictionary<Direction, Room> mNeighbors = new Dictionary<Direction, Room>();

        protected Grid mGrid;
        /// <summary>
        /// Looks the component up once and caches it; RequireComponent makes sure a Grid and a
        /// Spawner are on the same object.
        /// </summary>
        public Grid Grid { get { return mGrid ?? (mGrid = GetComponent<Grid>()); } }
        protected Spawner mSpawner;
        public Spawner Spawner { get { return mSpawner ?? (mSpawner = GetComponent<Spawner>()); } }

        /// <summary>
        /// IWeighted weight for this room is its BranchWeight.
        /// </summary>
        public int Weight { get { return BranchWeight; } }

        /// <summary>
        /// Runs every frame while playing, unpaused and with doors closed, so any player avatar or
        /// entity with Constrain that leaves the playable bounds is moved to the nearest walkable
        /// point for its agent type on the next frame.
        /// </summary>
        private void Update()
        {
            if (Application.isPlaying && !Game.Instance.Simulation.IsPaused && DoorState == DoorStateType.Closed)
            {
                foreach (SimulationPlayer player in Game.Instance.Simulation.Players)
                {
                    if (player.Avatar != null && !m_playableBounds.Contains(player.Avatar.Position))
                    {
                        player.Avatar.transform.position = Simulation.GetNearestWalkablePosition(player.Avatar.Position, player.Avatar.AgentTypeID);
                    }
                }

                foreach (Entity entity in Game.Instance.Simulation.Entities)
                {
                    if (entity.Constrain && !m_playableBounds.Contains(entity.Position))
                    {
                        entity.transform.position = Simulation.GetNearestWalkablePosition(entity.Position, entity.AgentTypeID);
                    }
                }
            }
        }

        private void OnDrawGizmosSelected()
        {
            // Lerping white toward clear by 0.75 gives white at 0.25 alpha, a faint overlay of the
            // floor mesh.
            Gizmos.color = Color.Lerp(Color.white, Color.clear, 0.75f);
            Gizmos.DrawMesh(mFloorMesh, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// Registers the room with the simulation first, then loads the floor mesh, collects
        /// hazards and initializes the room Grid.
        /// </summary>
        public virtual void Initialize()
        {
            Game.Instance.Simulation.OnRoomLoaded(this);

            // Looks for Resources/Floormeshes/<object name> first and only falls back to
            // Floormeshes/<stage> when that is missing and a stage is set; if both are missing
            // mFloorMesh stays null.
            mFloorMesh = Resources.Load<Mesh>(string.Format("Floormeshes/{0}", gameObject.name));
            if (mFloorMesh == null && !string.IsNullOrEmpty(m_stage))
            {
                mFloorMesh = Resources.Load<Mesh>(string.Format("Floormeshes/{0}", m_stage));
            }
            Hazards = gameObject.GetComponentsInChildren<HazardExt>();
            // Orders hazards by each one's sibling index within its own parent, ascending.
            Array.Sort(Hazards, (HazardExt lhs, HazardExt rhs) => { return lhs.transform.GetSiblingIndex().CompareTo(rhs.transform.GetSiblingIndex()); });

            Grid.Initialize();
        }

        /// <summary>
        /// Destroys every Entity under the room, inactive ones included, through the simulation,
        /// without the Persistent check Deactivate applies; the shared buffer is cleared afterwards
        /// so the next user starts empty.
        /// </summary>
        public virtual void Shutdown()
        {
            GetComponentsInChildren(true, sTempEntities);
            foreach (Entity entity in sTempEntities)
            {
                Game.Instance.Simulation.DestroyEntity(entity);
            }
            sTempEntities.Clear();
        }

        /// <summary>
        /// Prefers a child EncounterGroup's weighted pick among encounters that pass
        /// Encounter.CheckEncounter for this room, and falls back to the EncounterManager only when
        /// that gives nothing. Returns true after initializing the encounter and subscribing
        /// OnEncounterComplete, false when neither source supplies one.
        /// </summary>
        public virtual bool LoadEncounter()
        {
            EncounterGroup group = GetComponentInChildren<EncounterGroup>(true);
            if (group != null)
            {
                Encounter = group.GetWeightedEncounter((Encounter element) => { return Encounter.CheckEncounter(element, this); });
                if (Encounter != null)
                {
                    // The predicate matches every encounter in the group except the chosen one.
                    group.Clear((Encounter element) => { return element != Encounter; });
                }
            }

            if (Encounter == null)
            {
                Encounter = Game.Instance.EncounterManager.GetEncounter(this);

                mCanReloadEncounter = Encounter != null;
            }

            if (Encounter != null)
            {
                Encounter.Initialize();
                Encounter.OnComplete += OnEncounterComplete;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Works only for manager-supplied encounters: calls Reload on the old one, destroys its
        /// GameObject at once, then asks the manager again. If the manager returns null, Encounter
        /// becomes null and the method returns false, while mCanReloadEncounter stays true.
        /// </summary>
        public bool ReloadEncounter()
        {
            if (mCanReloadEncounter)
            {
                if (Encounter != null)
                {
                    Encounter.Reload();
                    DestroyImmediate(Encounter.gameObject);
                }

                Encounter = Game.Instance.EncounterManager.GetEncounter(this);
                if (Encounter != null)
                {
                    Encounter.Initialize();
                    Encounter.OnComplete += OnEncounterComplete;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Coroutine that waits for the StageManager to finish loading m_stage and then calls
        /// GetStage with this room; with no stage it ends at once.
        /// </summary>
        public System.Collections.IEnumerator LoadStage()
        {
            if (!string.IsNullOrEmpty(m_stage))
            {
                yield return Game.Instance.StageManager.LoadStage(m_stage);

                Game.Instance.StageManager.GetStage(this);
            }
        }

        /// <summary>
        /// Gathers all DoorLoader children, inactive ones included, and initializes each with its
        /// own cost and modifier lists, empty by default. A loader's Type is changed only when this
        /// encounter's DoorType is not None and a neighbor exists on that side; otherwise it keeps
        /// its current Type.
        /// </summary>
        public void LoadDoors()
        {
            mDoorLoaders = GetComponentsInChildren<DoorLoader>(true).ToList();

            foreach (DoorLoader loader in mDoorLoaders)
            {
                List<ResourceManager.Resource> doorCosts = new List<ResourceManager.Resource>();
                List<string> doorCostModifierKeys = new List<string>();

                Room neighbor;
                if (Encounter.DoorType != DoorExt.DoorType.None && Neighbors.TryGetValue(loader.Direction, out neighbor))
                {
                    if (Encounter.DoorType == DoorExt.DoorType.Secret)
                    {
                        loader.Type = DoorExt.DoorType.Secret;
                    }
                    else
                    {
                        // The neighbor decides the type of the shared door from its own side; for
                        // example, a loader facing East asks the neighbor for its West door type.
                        loader.Type = neighbor.Encounter.GetDoorType(DirectionExtensions.Opposite(loader.Direction));

                        // Iron and Locked doors take the neighbor's fixed costs, plus one weighted
                        // random cost when GetWeightedElement returns one, plus the neighbor's
                        // cost modifier keys.
                        if (loader.Type == DoorExt.DoorType.Iron || loader.Type == DoorExt.DoorType.Locked)
                        {
                            neighbor.Encounter.DoorCosts.CopyTo(doorCosts);
                            ResourceManager.WeightedResource cost;
                            if (Rand.GetWeightedElement(neighbor.Encounter.WeightedDoorCosts, out cost))
                            {
                                doorCosts.Add(cost.resource);
                            }
                            neighbor.Encounter.DoorCostModifierKeys.CopyTo(doorCostModifierKeys);
                        }
                    }
                }
                loader.Initialize(this, doorCosts, doorCostModifierKeys);
            }
        }

        /// <summary>
        /// Fills the room in a fixed order: spawning is set to Limited while this runs and to Full
        /// at the end. WeightedChooser and ChanceDisable objects initialize before any Grid is
        /// read, so a grid on an object they deactivate is skipped by the activeSelf check.
        /// </summary>
        public void Setup()
        {
            Game.Instance.Simulation.SpawnParent = transform;
            Game.Instance.Simulation.SpawnMode = Simulation.SpawnModeType.Limited;

            Array.ForEach(GetComponentsInChildren<WeightedChooser>(true), element => { if (element != null) { element.Initialize(); } });
            Array.ForEach(GetComponentsInChildren<ChanceDisable>(true), element => { if (element != null) { element.Initialize(); } });
            Array.ForEach(GetComponentsInChildren<TextureLoader>(true), element => { if (element != null) { element.Initialize(); } });
            Array.ForEach(GetComponentsInChildren<AnimationLoader>(true), element => { if (element != null) { element.Initialize(); } });

            // Grids under the encounter are merged only after the encounter may have been moved,
            // so they are collected here and left out of the first pass.
            Grid[] encounterGrids = Encounter.GetComponentsInChildren<Grid>(true);
            Array.ForEach(GetComponentsInChildren<Grid>(true), element =>
            {
                if (element.gameObject.activeSelf && element != Encounter.Grid && Array.IndexOf(encounterGrids, element) == -1)
                {
                    element.Initialize();
                    element.Merge();
                }
            });

            Vector3 position;
            // With DynamicPosition, the room Grid picks a spot for the encounter's grid and the
            // encounter moves there before its grids merge; if no spot is found the encounter
            // stays where it is.
            if (Encounter.DynamicPosition && Grid.GetPosition(Encounter.Grid, out position))
            {
                Encounter.transform.position = position;
            }

            Array.ForEach(encounterGrids, element =>
            {
                element.Initialize();
                element.Merge();
            });
            Encounter.Grid.Merge();

            // Captured once before anything spawns, so entities created by the spawns below are
            // not in either the Early or the Late initialization loop.
            Entity[] entities = GetComponentsInChildren<Entity>(true);
            foreach (Entity entity in entities)
            {
                if (entity.InitPhase == Entity.InitPhaseType.Early)
                {
                    entity.Initialize();
                }
            }

            Spawn(mSetPieces);

            if ((Encounter.AutoSpawn & Encounter.AutoSpawnType.Water) != 0)
            {
                m_waterSpawners.ForEach(element => { element.Spawn(); });
            }

            if ((Encounter.AutoSpawn & Encounter.AutoSpawnType.Props) != 0)
            {
                m_propSpawners.ForEach(element => { element.Spawn(); });
            }

            foreach (KeyValuePair<Direction, Room> pair in Neighbors)
            {
                // Each neighbor's NeighborSpawnTables are spawned into the grid of this room's
                // door loader facing that neighbor; sides without a loader are skipped.
                DoorLoader loader = GetDoorLoader(pair.Key);
                if (loader != null)
                {
                    Spawner.Spawn(pair.Value.Encounter.NeighborSpawnTables, loader.Grid);
                }
            }

            GridTiling[] tilings = GetComponentsInChildren<GridTiling>(true);
            foreach (GridTiling tiling in tilings)
            {
                tiling.Spawn();
            }

            // Hazard count comes from the encounter's entry for this room's Difficulty, or 0 with
            // no entry. The loop runs min(count, spawners) times and nothing removes a picked
            // spawner; with 3 hazards and 5 spawners there are 3 random picks, and one spawner may
            // be chosen more than once.
            Encounter.DifficultyData difficultyData = Encounter.Difficulties.Find(element => element.difficulty == Difficulty);
            int hazards = difficultyData != null ? difficultyData.hazardCount : 0;
            for (int i = 0; i < hazards && i < m_hazardSpawners.Count; i++)
            {
                Spawner spawner = m_hazardSpawners[Rand.Range(0, m_hazardSpawners.Count)];
                if (spawner != null)
                {
                    spawner.Spawn();
                }
            }

            Spawn(mExtras);

            foreach (Entity entity in entities)
            {
                if (entity.InitPhase == Entity.InitPhaseType.Late)
                {
                    entity.Initialize();
                }
            }

            if ((Encounter.AutoSpawn & Encounter.AutoSpawnType.Ornaments) != 0)
            {
                m_ornamentSpawners.ForEach(element => { element.Spawn(); });
            }

            Game.Instance.Simulation.SpawnMode = Simulation.SpawnModeType.Full;
        }

        /// <summary>
        /// Parents new spawns to this room, enables it, and takes the local position of the best
        /// StartPosition for the entry side; with none found, StartPosition keeps its previous
        /// value. Music is the encounter's theme, or the zone's music when the theme is empty.
        /// </summary>
        public virtual void Activate(Direction direction)
        {
            Game.Instance.Simulation.SpawnParent = transform;

            gameObject.SetActive(true);

            StartPosition startPosition = GetStartPosition(direction);
            if (startPosition != null)
            {
                StartPosition = startPosition.transform.localPosition;
            }

            Game.Instance.AudioManager.PlayMusic(!string.IsNullOrEmpty(Encounter.Theme) ? Encounter.Theme : Game.Instance.Simulation.Zone.Data.MusicPath);

            // First entry only: marks this room discovered and visited, and marks each neighbor
            // discovered unless that neighbor's encounter uses secret doors.
            if (mVisitCount == 0)
            {
                Discovered = true;
                Visited = true;
                foreach (KeyValuePair<Direction, Room> pair in Neighbors)
                {
                    if (pair.Value.Encounter.DoorType != DoorExt.DoorType.Secret)
                    {
                        pair.Value.Discovered = true;
                    }
                }
                    
                GetComponentsInChildren(true, sTempGameConditions);
                // Sorted by depth descending, so deeper GameConditions are checked before the ones
                // above them.
                sTempGameConditions.Sort((GameCondition lhs, GameCondition rhs) => { return rhs.transform.GetDepth().CompareTo(lhs.transform.GetDepth()); });
                foreach (GameCondition gameCondition in sTempGameConditions)
                {
                    gameCondition.Check();
                }
                sTempGameConditions.Clear();

                Encounter.Activate(this);

                Game.Instance.Simulation.FireEvent(new SimulationEvent.EncounterBegin(Encounter));
            }
        }

        /// <summary>
        /// On the first entry it counts the visit and calls Setup on every entity under the room.
        /// On every entry it shuts down loaders flagged ShutdownOnActivate, plus the loader on the
        /// entry side when its type is not Normal.
        /// </summary>
        public virtual void PostActivate(Direction direction)
        {
            if (mVisitCount == 0)
            {
                ++mVisitCount;
                GetComponentsInChildren(true, sTempEntities);
                foreach (Entity entity in sTempEntities)
                {
                    entity.Setup();
                }
                sTempEntities.Clear();
            }

            foreach (DoorLoader loader in mDoorLoaders)
            {
                if (loader.ShutdownOnActivate || (loader.Direction == direction && loader.Type != DoorExt.DoorType.Normal))
                {
                    loader.Shutdown();
                }
            }
        }

        /// <summary>
        /// Destroys only non-persistent entities before disabling the room, so persistent ones stay
        /// and become inactive with it.
        /// </summary>
        public virtual void Deactivate()
        {
            GetComponentsInChildren(true, sTempEntities);
            foreach (Entity entity in sTempEntities)
            {
                if (!entity.Persistent)
                {
                    Game.Instance.Simulation.DestroyEntity(entity);
                }
            }
            sTempEntities.Clear();

            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Collects the unique vertices of the current navmesh triangulation, with duplicates
        /// removed by exact Vector3 equality. It then places one Gizmo object per path vertex, in
        /// path order, under a new Container child of the room.
        /// </summary>
        public void GenerateNavmeshEdge()
        {
            HashSet<Vector3> verts = new HashSet<Vector3>();
            NavMeshTriangulation triangulation = NavMesh.CalculateTriangulation();
            foreach (Vector3 vert in triangulation.vertices)
            {
                verts.Add(vert);
            }
            List<Vector3> vertsList = verts.ToList();
            // Builds a path by greedy nearest neighbor over the unique navmesh vertices, starting
            // at the first one. Vertices 1000 units or more away are never chosen as next, so the
            // path ends where none is nearer.
            Vector3 current = vertsList[0];

            List<Vector3> path = new List<Vector3>();
            while (vertsList.Count > 0)
            {
                path.Add(current);
                vertsList.Remove(current);
                // 1000 is both the starting best distance and the cut-off checked after the loop,
                // so next stays unused when no vertex is nearer.
                float nearestDistance = 1000.0f;
                Vector3 next = Vector3.zero;
                foreach (Vector3 vert in vertsList)
                {
                    float distance = Vector3.Distance(vert, current);
                    if (distance< nearestDistance)
                    {
                        nearestDistance = distance;
                        next = vert;
                    }
                }
                if (nearestDistance >= 1000.0f)
                {
                    break;
                }
                current = next;
            }

            GameObject container = new GameObject("Container");
            container.transform.SetParent(transform, false);
            foreach (Vector3 vertex in path)
            {
                GameObject obj = new GameObject("Vertex");
                obj.transform.SetParent(container.transform, false);
                obj.transform.position = vertex;
                obj.AddComponent<Gizmo>();
            }
        }

        /// <summary>
        /// Replaces mFloorMesh with a mesh built from the current navmesh triangulation, with all
        /// triangles in submesh 0; the mesh is only held in memory.
        /// </summary>
        public void GenerateFloorMesh()
        {
            NavMeshTriangulation triangulation = NavMesh.CalculateTriangulation();
            mFloorMesh = new Mesh();
            mFloorMesh.SetVertices(triangulation.vertices.ToList());
            mFloorMesh.SetIndices(triangulation.indices, MeshTopology.Triangles, 0);
            mFloorMesh.RecalculateNormals();
        }

        /// <summary>
        /// With Direction.None only the encounters are compared; otherwise both sides must accept
        /// the link, for example East on this encounter and West on the neighbor's.
        /// </summary>
        public bool IsValidNeighbor(Room neighbor, Direction direction)
        {
            if (direction == Direction.None)
            {
                return Encounter.AllowNeighbor(neighbor.Encounter);
            }
            else
            {
                return Encounter.AllowNeighbor(direction) && neighbor.Encounter.AllowNeighbor(direction.Opposite());
            }
        }

        public void AddSetPiece(Spawner.SpawnData spawnData)
        {
            mSetPieces.Add(spawnData);
        }

        public void AddExtra(Spawner.SpawnData spawnData)
        {
            mExtras.Add(spawnData);
        }

        public void OpenDoors()
        {
            DoorState = DoorStateType.Open;
        }

        public void CloseDoors()
        {
            DoorState = DoorStateType.Closed;
        }

        /// <summary>
        /// Matches by bitwise AND, so a door whose Direction flags share any bit with the request
        /// matches; returns the first match in hierarchy order, or null.
        /// </summary>
        public Entity GetDoor(Direction direction)
        {
            DoorExt[] doors = GetComponentsInChildren<DoorExt>(true);
            foreach (DoorExt door in doors)
            {
                if ((door.Direction & direction) != 0)
                {
                    return door.Entity;
                }
            }

            return null;
        }

        /// <summary>
        /// Sorts by Priority, highest first, and returns the first one whose flags overlap the
        /// direction or whose Direction is None, which works as a wildcard. For example, with
        /// priority 5 on North and priority 1 on None, entering from South returns the priority 1
        /// position. Ties keep no guaranteed order because List.Sort is unstable.
        /// </summary>
        public StartPosition GetStartPosition(Direction direction)
        {
            List<StartPosition> startPositions = GetComponentsInChildren<StartPosition>(true).ToList();
            startPositions.Sort((StartPosition a, StartPosition b) => b.Priority.CompareTo(a.Priority));
            StartPosition startPosition = startPositions.Find(element =>
            {
                return (element.Direction & direction) != 0 || element.Direction == Direction.None;
            });

            return startPosition;
        }

        /// <summary>
        /// Without a floor mesh it returns the room's origin, and the walkable snap is skipped too.
        /// </summary>
        public Vector3 GetRandomPosition(bool walkable, int agentTypeID = 0)
        {
            Vector3 position = transform.position;
            if (mFloorMesh != null)
            {
                position = mFloorMesh.GetRandomPoint();
                if (walkable)
                {
                    position = Simulation.GetNearestWalkablePosition(position, agentTypeID);
                }
            }
            return position;
        }

        /// <summary>
        /// Returns the spot the room Grid finds for the given grid, or the room's origin when none
        /// is found.
        /// </summary>
        public Vector3 GetRandomGridPosition(Grid grid)
        {
            Vector3 localPosition = Vector3.zero;
            if (Grid.GetPosition(grid, out localPosition))
            {
                return localPosition;
            }
            return transform.position;
        }

        /// <summary>
        /// Picks a random horizontal direction with length between min and max; if a raycast along
        /// it hits the Dynamic or Wall layers, ignoring triggers, the direction is reversed without
        /// a second check. The result is snapped to walkable ground, and a green debug line shows
        /// it for one second.
        /// </summary>
        public Vector3 GetRandomMovePosition(Vector3 origin, float minDistance, float maxDistance, int areaMask)
        {
            Vector3 direction = Rand.OnUnitSphere.Flatten().normalized * Rand.Range(minDistance, maxDistance);
            if (Physics.Raycast(origin, direction, direction.magnitude, LayerHelper.CreateLayerMask(Layer.Dynamic, Layer.Wall), QueryTriggerInteraction.Ignore))
            {
                direction = -direction;
            }
            Vector3 target = Simulation.GetNearestWalkablePosition(origin + direction, areaMask);

            Debug.DrawLine(origin, target, Color.green, 1.0f);

            return target;
        }

        /// <summary>
        /// Same as GetRandomMovePosition, but the direction points toward the target, turned by a
        /// random yaw in degrees between -angle and angle; with angle 30 it lands within 30 degrees
        /// either side.
        /// </summary>
        public Vector3 GetRandomMovePositionTowards(Vector3 origin, Vector3 towards, float angle, float minDistance, float maxDistance, int areaMask)
        {
            Vector3 direction = (towards - origin).Flatten();
            Quaternion rotation = Quaternion.Euler(0.0f, Rand.Range(-angle, angle), 0.0f);
            direction = (rotation * direction).normalized;
            direction *= Rand.Range(minDistance, maxDistance);
            if (Physics.Raycast(origin, direction, direction.magnitude, LayerHelper.CreateLayerMask(Layer.Dynamic, Layer.Wall), QueryTriggerInteraction.Ignore))
            {
                direction = -direction;
            }
            Vector3 target = origin + direction;
            target = Simulation.GetNearestWalkablePosition(target, areaMask);

            Debug.DrawLine(origin, target, Color.green, 1.0f);

            return target;
        }

        /// <summary>
        /// Subscribed in LoadEncounter and ReloadEncounter; acts only while the game state is
        /// Playing. It fires EncounterEnd, spawns the encounter's end tables on the room Grid, and
        /// adds the zone rewards when AutoSpawn includes Rewards.
        /// </summary>
        public void OnEncounterComplete(Encounter encounter)
        {
            if (Game.Instance.State == Game.GameState.Playing)
            {
                Game.Instance.Simulation.FireEvent(new SimulationEvent.EncounterEnd());

                Spawner.Spawn(encounter.EndSpawnTables, Grid);

                if ((encounter.AutoSpawn & Encounter.AutoSpawnType.Rewards) != 0)
                {
                    Spawner.Spawn(Game.Instance.Simulation.Zone.Data.Rewards, Grid);
                }
            }
        }

        /// <summary>
        /// Each entry is placed where the room Grid fits the spawnable's own Grid; entries with no
        /// Grid or no fitting spot are skipped silently. The grids of the new objects merge into
        /// the room Grid before the next entry is placed, and the shared buffer is cleared before
        /// each spawn.
        /// </summary>
        private void Spawn(List<Spawner.SpawnData> spawnDatas)
        {
            foreach (Spawner.SpawnData spawnData in spawnDatas)
            {
                Grid grid = spawnData.Spawnable.GetComponent<Grid>();
                Vector3 localPosition;
                if (grid != null && Grid.GetPosition(grid, out localPosition))
                {
                    sTempSpawnables.Clear();
                    if (spawnData.Spawn(localPosition, transform, null, sTempSpawnables))
                    {
                        foreach (Spawnable spawnable in sTempSpawnables)
                        {
                            grid = spawnable.GetComponent<Grid>();
                            Grid.Merge(grid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cyan shows the room Size as a flat box; magenta shows the playable bounds offset by the
        /// room's position.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireCube(transform.position, new Vector3(m_size.x, 0.0f, m_size.y));

            Gizmos.color = Color.magenta;
            Gizmos.DrawWireCube(transform.position + m_playableBounds.center, m_playableBounds.size);
        }

        /// <summary>
        /// Static buffers reused by every Room for component queries and spawn results; each use
        /// clears them so no references linger between calls.
        /// </summary>
        private static List<GameCondition> sTempGameConditions = new List<GameCondition>();
        private static List<Entity> sTempEntities = new List<Entity>();
        private static List<Spawnable> sTempSpawnables = new List<Spawnable>();
    }

    public class RoomLoader : MonoBehaviour
    {
        /// <summary>
        /// Starts the coroutine and returns at once; the scene named roomName loads additively and
        /// the coroutine ends when loading completes.
        /// </summary>
        public void Load(string roomName, Vector2 position, Direction direction)
        {
            StartCoroutine(LoadCoroutine(roomName, position, direction));
        }

        private System.Collections.IEnumerator LoadCoroutine(string roomName, Vector2 position, Direction direction)
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(roomName, LoadSceneMode.Additive);
            yield return asyncLoad;
        }

        public delegate void CallbackFunction(Room room, Direction direction);

        public CallbackFunction RoomLoaded;
    }

    [RequireComponent(typeof(Grid))]
    public class SetPiece : Spawnable
    {
        /// <summary>
        /// Runs the same preparation as Room.Setup on its own children: first randomizers and
        /// loaders, then every Grid, inactive ones included, is initialized and merged. Each entity
        /// whose Initialize returns true then gets Setup at once, with no split into early and late
        /// phases.
        /// </summary>
        public void Initialize()
        {
            Array.ForEach(GetComponentsInChildren<WeightedChooser>(true), element => { if (element != null) { element.Initialize(); } });
            Array.ForEach(GetComponentsInChildren<ChanceDisable>(true), element => { if (element != null) { element.Initialize(); } });
            Array.ForEach(GetComponentsInChildren<TextureLoader>(true), element => { if (element != null) { element.Initialize(); } });
            Array.ForEach(GetComponentsInChildren<AnimationLoader>(true), element => { if (element != null) { element.Initialize(); } });

            Array.ForEach(GetComponentsInChildren<Grid>(true), element =>
            {
                element.Initialize();
                element.Merge();
            });

            Entity[] entities = GetComponentsInChildren<Entity>(true);
            foreach (Entity entity in entities)
            {
                if (entity.Initialize())
                {
                    entity.Setup();
                }
            }
        }
    }
}
