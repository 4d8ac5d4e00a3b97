/*
 * Runs the game world for a Unity scene: it keeps the list of live entities, calls their Process,
 * FixedProcess and PostProcess each frame, and delays their teardown through a shutdown list that
 * is later recycled into the pool or destroyed. Spawning tries the pool manager first and
 * instantiates only when the pool returns nothing. Zone changes pause time, tear down the old zone
 * and entities in a coroutine, reseed randomness and build a new Zone; OnZoneLoadEnd later spawns
 * the zone entity and unpauses. Room changes rebuild the live list from avatars, pets and the
 * room's children. Initialize must run before Process, because it binds the filtered lists and
 * fetches the shared Behavior Designer variables used later.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

namespace Landetor
{
  public class Simulation : MonoBehaviour
  {
    /// <summary>
    /// In Limited mode a spawned entity gets PreSetup but not Setup and is never added to the
    /// processed list, yet EntitySpawned still fires for it.
    /// </summary>
    public enum SpawnModeType
    {
      Full,
      Limited
    }
    /// <summary>
    /// Caps CreatePlayer, so at most one SimulationPlayer can exist.
    /// </summary>
    public const int kMaxPlayerCount = 1;
    public const int kInvalidEntityID = -1;
    /// <summary>
    /// Seconds of scaled time between nav mesh rebuild checks in LateUpdate; the timer must exceed
    /// this value.
    /// </summary>
    private const float kNavMeshUpdateFrequency = 1;
    
    [SerializeField] private CameraController m_cameraController;
    /// <summary>
    /// Extension type names; ExtensionInitCompare and ExtensionProcessCompare sort by position in
    /// these lists.
    /// </summary>
    [SerializeField] private List<string> m_extensionInitializeOrder;
    [SerializeField] private List<string> m_extensionProcessOrder;
    [SerializeField] private Zone m_zone;

    /// <summary>
    /// Set by LoadZone and cleared in OnZoneLoadEnd, so a second LoadZone during a load is ignored.
    /// </summary>
    private bool mLoadingZone;
    private bool mNeedsNavMeshUpdate;
    private float mNavMeshUpdateTimer;
    /// <summary>
    /// Nesting count of Pause calls minus Unpause calls; the game counts as paused while it is
    /// above zero.
    /// </summary>
    private int mPauseAccumulator;
    private NavMeshSurface[] mNavMeshSurfaces;

    /// <summary>
    /// Behavior Designer shared variables fetched once in Initialize and written during spawning
    /// and zone loading.
    /// </summary>
    private SharedEntity mGlobalPlayer;
    private SharedEntity mGlobalZone;
    private SharedInt mGlobalSeed;

    /// <summary>
    /// Entities that are processed each frame; entities spawned in Limited mode are not in it.
    /// </summary>
    private EntityList mAllEntities = new EntityList();
    /// <summary>
    /// Entities whose Shutdown succeeded in DestroyEntity, waiting to be recycled or destroyed at
    /// the end of Process or on a zone or room change.
    /// </summary>
    private EntityList mShutdownEntities = new EntityList();
    /// <summary>
    /// Entities whose Destroy returned true; their GameObjects are destroyed only during a zone
    /// load or room change.
    /// </summary>
    private EntityList mDestroyedEntities = new EntityList();
    
    public Zone Zone { get { return m_zone; } private set { m_zone = value; } }
    public SpawnModeType SpawnMode { get; set; }
    public int PlayerCount { get { return Players.Count; } }
    public int FrameCount { get; private set; }
    /// <summary>
    /// Initialize binds these same list instances into global variables, so UpdateGlobalVariables
    /// clears and refills them in place rather than replacing them.
    /// </summary>
    public EntityList Entities { get; private set; } = new EntityList();
    public EntityList Avatars { get; private set; } = new EntityList();
    public EntityList Items { get; private set; } = new EntityList();
    public EntityList Projectiles { get; private set; } = new EntityList();
    public EntityList Bosses { get; private set; } = new EntityList();
    public List<SimulationPlayer> Players { get; private set; } = new List<SimulationPlayer>();
    public EntityList Team1 { get; private set; } = new EntityList();
    public EntityList Team2 { get; private set; } = new EntityList();
    public EntityList Team3 { get; private set; } = new EntityList();

    public CameraController CameraController { get { return (m_cameraController); } }

    /// <summary>
    /// Set to a new random seed in Initialize and combined with each floor number to make ZoneSeed.
    /// </summary>
    public int MasterSeed { get; set; }
    public int ZoneSeed { get; private set; }
    public float Duration { get; private set; }
    /// <summary>
    /// Default parent for spawns when no parent is passed.
    /// </summary>
    public Transform SpawnParent { get; set; }
    public bool IsPaused { get { return mPauseAccumulator > 0; } }

    /// <summary>
    /// One multicast handler per SimulationEvent.EventType, indexed by the enum's integer value;
    /// registration ignores values of 23 or more.
    /// </summary>
    private EventHandler[] Events = new EventHandler[23];
    #region public Methods

    ///////////////////////////////////////////////////////////////////////
    //
    //
    //  Methods
    // 
    ///////////////////////////////////////////////////////////////////////
    static List<Entity> sTempEntities = new List<Entity>();
    /// <summary>
    /// Samples the nav mesh within 20 units for the given agent type, with area mask 1 (only the
    /// first area bit), and passes the hit through Flatten. With no hit it returns Vector3.zero,
    /// which looks the same as a real hit at the origin.
    /// </summary>
    public static Vector3 GetNearestWalkablePosition(Vector3 position, int agentTypeID)
    {
      NavMeshHit navHit;
      NavMeshQueryFilter filter = new NavMeshQueryFilter
      {
        agentTypeID = agentTypeID,
        areaMask = 1
      };
      if (NavMesh.SamplePosition(position, out navHit, 20f, filter))
      {
        return navHit.position.Flatten();
      }
      else
      {
        return Vector3.zero;
      }
    }

    /// <summary>
    /// During play this goes through the running Simulation, with pooling, setup and events.
    /// Outside play mode it is a plain Instantiate with none of these.
    /// </summary>
    public static Entity Spawn(Entity blueprint, Vector3 position, Quaternion rotation, int playerID,
      Entity owner = null, Transform parent = null)
    {
      if (Application.isPlaying)
      {
        return Game.Instance.Simulation.SpawnEntity(blueprint, position, rotation, playerID, owner, parent);
      }
      else
      {
        return Instantiate<Entity>(blueprint, position, rotation, parent);
      }
    }

    /// <summary>
    /// Forwards to DestroyEntity, so teardown is delayed rather than immediate.
    /// </summary>
    public static void Destroy(Entity entity)
    {
      Game.Instance.Simulation.DestroyEntity(entity);
    }

    // register a event with the simulation
    public void RegisterEvent(SimulationEvent.EventType type, EventHandler handler)
    {
      // Handlers are combined with +=, so registering the same handler twice makes it run twice
      // per event.
      int eventType = (int)type;
      if (eventType < Events.Length)
      {
        Events[eventType] += handler;
      }
    }

    public void UnregisterEvent(SimulationEvent.EventType type, EventHandler handler)
    {
      int eventType = (int)type;
      if (eventType < Events.Length)
      {
        // -= removes the last matching registration and does nothing if the handler was never
        // added.
        Events[eventType] -= handler;
      }
    }
    // fire an event to the simulation
    public void FireEvent(SimulationEvent simEvent)
    {
      // Handlers run at once, on the calling thread, in the order they were registered.
      int eventType = (int)simEvent.Type;
      if (Events[eventType] != null)
      {
        Events[eventType](simEvent);
      }
    }

    /// <summary>
    /// IndexOf returns -1 for a type name missing from the list, so unlisted extensions sort before
    /// every listed one and compare equal to each other.
    /// </summary>
    public int ExtensionInitCompare(Extension lhs, Extension rhs)
    {
      int leftIndex = m_extensionInitializeOrder.IndexOf(lhs.GetType().Name);
      int rightIndex = m_extensionInitializeOrder.IndexOf(rhs.GetType().Name);
      return leftIndex.CompareTo(rightIndex);
    }

    public int ExtensionProcessCompare(Extension lhs, Extension rhs)
    {
      int leftIndex = m_extensionProcessOrder.IndexOf(lhs.GetType().Name);
      int rightIndex = m_extensionProcessOrder.IndexOf(rhs.GetType().Name);
      return leftIndex.CompareTo(rightIndex);
    }

    /// <summary>
    /// Order matters: the camera is set up first, then the lists are bound to global variables,
    /// then every child NavMeshSurface is built once. The as-casts need global variables with these
    /// names and types to exist; otherwise the .Value assignments throw.
    /// </summary>
    public void Initialize()
    {
      ///////////////////////////////////////////////////////////////////////
      //
      //
      //  Simulation Initialization
      // 
      ///////////////////////////////////////////////////////////////////////
      MasterSeed = Rand.NewSeed;

      // camera
      CameraController.Initialize();

      // collection variables
      SharedEntityList mGlobalEntities = GlobalVariables.Instance.GetVariable("Entities") as SharedEntityList;
      // Stores the live list object, so behavior trees see the refresh made by each Process
      // without being rebound.
      mGlobalEntities.Value = Entities;

      SharedEntityList mGlobalAvatars = GlobalVariables.Instance.GetVariable("Avatars") as SharedEntityList;
      mGlobalAvatars.Value = Avatars;

      SharedEntityList mGlobalItems = GlobalVariables.Instance.GetVariable("Items") as SharedEntityList;
      mGlobalItems.Value = Items;

      SharedEntityList mGlobalProjectiles = GlobalVariables.Instance.GetVariable("Projectiles") as SharedEntityList;
      mGlobalProjectiles.Value = Projectiles;

      SharedEntityList mGlobalBosses = GlobalVariables.Instance.GetVariable("Bosses") as SharedEntityList;
      mGlobalBosses.Value = Bosses;

      mGlobalPlayer = GlobalVariables.Instance.GetVariable("Player") as SharedEntity;
      mGlobalZone = GlobalVariables.Instance.GetVariable("Zone") as SharedEntity;
      mGlobalSeed = GlobalVariables.Instance.GetVariable("Seed") as SharedInt;
      
      // Surfaces are cached here; later changes are applied through UpdateNavMesh in LateUpdate.
      mNavMeshSurfaces = GetComponentsInChildren<NavMeshSurface>();      
      foreach (NavMeshSurface surface in mNavMeshSurfaces)
      {
        surface.BuildNavMesh();
      }
    }

    /// <summary>
    /// Per frame: refresh the filtered lists, process every live entity, flush the shutdown list,
    /// then fire Tick with the current frame number before incrementing it. The first Tick after a
    /// zone load therefore carries 0, because OnZoneLoadEnd resets FrameCount.
    /// </summary>
    public void Process()
    {
      UpdateGlobalVariables();

      for (int i = 0; i < mAllEntities.Count; ++i)
      {
        Entity entity = mAllEntities[i];
        entity.Process();
      }

      // The pool gets the first chance to take each entity. Only when Recycle refuses and Destroy
      // returns true is the entity queued for GameObject destruction. An entity that passes
      // neither check is just dropped from tracking.
      for (int i = 0; i < mShutdownEntities.Count; ++i)
      {
        Entity entity = mShutdownEntities[i];

        //  if there is no recycle if we can destroy it
        if (!Game.Instance.PoolManager.Recycle(entity) && entity.Destroy())
        {
          //  Destroy now
          mDestroyedEntities.Add(entity);
        }
      }
      mShutdownEntities.Clear();

      FireEvent(new SimulationEvent.Tick(FrameCount));
      FrameCount = FrameCount + 1;
    }

    /// <summary>
    /// Runs on the physics step; the filtered lists are not refreshed and the shutdown list is not
    /// flushed here.
    /// </summary>
    public void FixedProcess()
    {
      for (int i = 0; i < mAllEntities.Count; ++i)
      {
        Entity entity = mAllEntities[i];
        entity.FixedProcess();
      }
    }

    /// <summary>
    /// The current room's MapHint is reset, then rebuilt by OR-ing the hint of every enabled MapExt
    /// among the live entities. It therefore reflects only entities still live at this point of the
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
      if (Zone.CurrentRoom != null)
      {
        Zone.CurrentRoom.MapHint = Room.MapHintType.None;
      }
      for (int i = 0; i < mAllEntities.Count; ++i)
      {        
        Entity entity = mAllEntities[i];
        entity.PostProcess();

        if (Zone.CurrentRoom != null)
        {
          MapExt mapExt = entity.GetExtension<MapExt>();
          if (mapExt != null && !mapExt.Disabled)
          {
            Zone.CurrentRoom.MapHint |= mapExt.MapHint;
          }
        }
      }

      // Time.deltaTime is scaled, so the timer stops while paused (timeScale 0). For example,
      // after RebuildNavMesh at timer 0.3, the update waits until the timer passes 1.0; the timer
      // also resets at each check with nothing pending.
      mNavMeshUpdateTimer += Time.deltaTime;
      if(mNavMeshUpdateTimer > kNavMeshUpdateFrequency)
      {
        mNavMeshUpdateTimer = 0.0f;
        if (mNeedsNavMeshUpdate)
        {
          mNeedsNavMeshUpdate = false;
          //  Would be more efficent to collect together all the objects that have changed and only update the 
          //  part of nav mesh they have updated but there's really no need
          foreach (NavMeshSurface surface in mNavMeshSurfaces)
          {
            // Rebuilds each surface into its existing NavMeshData instead of replacing it.
            surface.UpdateNavMesh(surface.navMeshData);
          }
        }
      }
    }

    /// <summary>
    /// Shuts down the camera if present, then the zone, every live entity and every player, in that
    /// order.
    /// </summary>
    public void Shutdown()
    {
      if (CameraController != null)
      {
        CameraController.Shutdown();
      }

      Zone.Shutdown();

      for (int i = 0; i < mAllEntities.Count; ++i)
      {
        Entity entity = mAllEntities[i];
        entity.Shutdown();
      }

      foreach (SimulationPlayer player in Players)
      {
        player.Shutdown();
      }
    }
    /// <summary>
    /// timeScale = 1 - clamp(count, 0, 1): a count of 0 gives 1 and any count of 1 or more gives 0.
    /// After two Pause calls and one Unpause the count is 1, so the game stays paused.
    /// </summary>
    public void Pause()
    {
      mPauseAccumulator++;
      Time.timeScale = (1 - Mathf.Clamp(mPauseAccumulator, 0, 1));
    }

    public void Unpause()
    {
      mPauseAccumulator--;
      // If Unpause is called more often than Pause, the count goes negative and time still runs at
      // scale 1.
      Time.timeScale = (1 - Mathf.Clamp(mPauseAccumulator, 0, 1));
    }

    /// <summary>
    /// Linear search by ID. Player IDs start at 0, so the -1 passed for non-player spawns finds no
    /// player and gives null.
    /// </summary>
    public SimulationPlayer GetPlayerByID(int playerID)
    {
      foreach (SimulationPlayer player in Players)
      {
        if (player.ID == playerID)
        {
          return player;
        }
      }
      return null;
    }

    public SimulationPlayer GetPlayerByIndex(int index)
    {
      // Returns null for any index at or past Count.
      return index < Players.Count ? Players[index] : null;
    }

    public Entity SpawnEntity(Entity prefab, Vector3 position, Quaternion rotation, int playerID = -1,
      Entity owner = null, Transform parent = null)
    {
      // Falls back to SpawnParent when the caller passes no parent.
      parent = parent ?? SpawnParent;

      // The pool is tried first; a null result sends the spawn down the instantiation path.
      Entity entity = Game.Instance.PoolManager.Get(prefab, position, parent);

      if (entity != null)
      {
        // A pooled instance skips the Initialize call that the instantiation path makes; it gets
        // the grid, texture and animation loader setup again before PreSetup.
        entity.transform.rotation = rotation;
        entity.Prefab = prefab;

        // setup the instance
        Array.ForEach(entity.GetComponentsInChildren<Grid>(true), element =>
        {
          element.Initialize();
          element.Merge();
        });
        Array.ForEach(entity.GetComponentsInChildren<TextureLoader>(true), element =>
        {
          element.Initialize();
        });

        Array.ForEach(entity.GetComponentsInChildren<AnimationLoader>(true), element =>
        {
          element.Initialize();
        });

        entity.PreSetup(GetPlayerByID(playerID), owner);
        // In Full mode the entity is set up and becomes live. In Limited mode it is only
        // pre-set-up and never processed.
        if (SpawnMode == SpawnModeType.Full)
        {
          entity.Setup();

          mAllEntities.Add(entity);
        }
      }
      else
      {
        // The SwapExt substitution applies only when instantiating, so Prefab records the swapped
        // prefab here but the requested prefab on the pooled path.
        SwapExt swapExt = prefab.GetComponent<SwapExt>();
        if(swapExt != null)
        {
          prefab = swapExt.GetSwap();
        }

        entity = Instantiate<Entity>(prefab, position, rotation, parent);
        // Overrides the name Unity gives a clone so it matches the prefab's name.
        entity.name = prefab.name;
        entity.Prefab = prefab;

        // setup the instance
        Array.ForEach(entity.GetComponentsInChildren<Grid>(true), element =>
        {
          element.Initialize();
          element.Merge();
        });
        Array.ForEach(entity.GetComponentsInChildren<TextureLoader>(true), element =>
        {
          element.Initialize();
        });

        Array.ForEach(entity.GetComponentsInChildren<AnimationLoader>(true), element =>
        {
          element.Initialize();
        });

        // Initialize runs before PreSetup, so the grid, texture and animation loaders are ready
        // before the owner and player are assigned.
        entity.Initialize();
        entity.PreSetup(GetPlayerByID(playerID), owner);
        if (SpawnMode == SpawnModeType.Full)
        {
          entity.Setup();

          mAllEntities.Add(entity);
        }
      }

      // broadcast
      FireEvent(new SimulationEvent.EntitySpawned(entity, position));

      return (entity);
    }

    /// <summary>
    /// Non-player spawn with identity rotation at the marker's position, parented to the marker
    /// itself.
    /// </summary>
    public Entity QuickSpawn(Entity blueprint, Transform marker)
    {
      return (SpawnEntity(blueprint, marker.position, Quaternion.identity, -1 /*NonPlayer*/, null, marker));
    }

    public T SpawnEntity<T>(Entity blueprint, Vector3 position, Quaternion rotation, int playerID = -1,
       Entity owner = null, Transform parent = null) where T : Extension
    {
      // Spawns normally and then returns the new entity's extension of type T from GetExtension.
      Entity entity = SpawnEntity(blueprint, position, rotation, playerID, owner, parent);
      return entity.GetExtension<T>();
    }

    public void DestroyEntity(Entity entity)
    {
      // Nothing happens unless Shutdown returns true. If it does, the entity leaves the live list
      // and EntityDestroyed fires now, while recycling or destroying waits for the next flush.
      if (entity.Shutdown())
      {
        mShutdownEntities.Add(entity);
        mAllEntities.Remove(entity);

        FireEvent(new SimulationEvent.EntityDestroyed(entity));
      }
    }

    public void SpawnAvatars(string spawnTrigger = "spawn")
    {
      // Player index i picks the spawn slot at the room's Up start position; with no current room
      // the avatar spawns at the origin. The game state becomes Playing even when no player is
      // connected.
      for (int i = 0; i < PlayerCount; ++i)
      {
        SimulationPlayer player = GetPlayerByIndex(i);
        if (player.Connected)
        {
          Vector3 spawnPosition = Vector3.zero;

          // get the starting position for this player from the start positions script
          if (Zone.CurrentRoom != null)
          {
            StartPosition startPosition = Zone.CurrentRoom.GetStartPosition(Direction.Up);
            spawnPosition = startPosition.GetSpawnPosition(i);
          }

          // spawn the avatar into the scene
          player.SpawnAvatar(spawnPosition, mGlobalPlayer, spawnTrigger);
        }
      }

      Game.Instance.State = Game.GameState.Playing;
    }

    public void DestroyAvatars()
    {
      foreach (SimulationPlayer player in Players)
      {
        player.DestroyAvatar();
      }
    }

    public bool IsValidEntityID(int id)
    {
      // Searches only live entities, so entities spawned in Limited mode or already shut down are
      // not found.
      return (mAllEntities.Find(entity => entity.Id == id) != null);
    }

    public Entity GetEntityByID(int id)
    {
      return mAllEntities.Find(entity => entity.Id == id);
    }

    public int CountEntitiesByTag(string tag)
    {
      int count = 0;
      foreach (Entity entity in mAllEntities)
      {
        if (entity.HasTag(tag))
        {
          ++count;
        }
      }
      return (count);
    }

    /// <summary>
    /// Pause here is balanced by Unpause in OnZoneLoadEnd; calls made while a load is running are
    /// ignored and add no extra pause.
    /// </summary>
    public void LoadZone(ZoneData zoneData, Direction direction, string hint = "")
    {
      // pause the game
      if (!mLoadingZone)
      {
        Pause();

        mLoadingZone = true;

        // Clear out scratches
        UpgradeExt.sScratches.Clear();

        // load the zone
        StartCoroutine(LoadZoneCoroutine(zoneData, direction, hint));
      }
    }

    #endregion

    #region Private Methods

    ///////////////////////////////////////////////////////////////////////
    //
    //
    //  Private Methods
    //
    ///////////////////////////////////////////////////////////////////////
    private void UpdateGlobalVariables()
    {
      // Every list is rebuilt from scratch. Avatars come from the players whatever their active
      // state, so an avatar can also appear in a team list.
      Entities.Clear();
      Avatars.Clear();
      Items.Clear();
      Projectiles.Clear();
      Bosses.Clear();
      Team1.Clear();
      Team2.Clear();
      Team3.Clear();
      for (int i = 0; i < Players.Count; ++i)
      {
        Entity avatar = Players[i].Avatar;
        if (avatar != null)
        {
          Avatars.Add(avatar);
        }
      }
      for (int i = 0; i < mAllEntities.Count; ++i)
      {
        Entity entity = mAllEntities[i];

        // Only entities that are active both as entities and in the hierarchy are sorted; team
        // values other than the three listed land in no team list.
        if (entity.Active && entity.gameObject.activeInHierarchy)
        {
          switch (entity.Team)
          {
            case AllianceManager.Team.Team1:
              {
                Team1.Add(entity);
                break;
              }
            case AllianceManager.Team.Team2:
              {
                Team2.Add(entity);
                break;
              }
            case AllianceManager.Team.Team3:
              {
                Team3.Add(entity);
                break;
              }
          }

          if (entity.Filterable == true)
          {
            // The Item flag is checked on its own, while Projectile, Boss and the rest form one
            // exclusive chain. Item|Boss goes into Items and Bosses; Item alone goes into Items
            // and Entities; Projectile|Boss goes into Projectiles only.
            if ((entity.SortingType & Entity.SortType.Item) != 0)
            {
              Items.Add(entity);
            }
            if ((entity.SortingType & Entity.SortType.Projectile) != 0)
            {
              Projectiles.Add(entity);
            }
            else if ((entity.SortingType & Entity.SortType.Boss) != 0)
            {
              Bosses.Add(entity);
            }
            else
            {
              Entities.Add(entity);
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs while paused: dissolve, tear down the old zone, zone entity and pending entities,
    /// unload assets, reseed, build the new Zone, save as the zone data requires, then call
    /// Zone.Load one frame later.
    /// </summary>
    private IEnumerator LoadZoneCoroutine(ZoneData zoneData, Direction direction, string hint)
    {
      Game.Instance.Mode = zoneData.Mode;

      CameraController.CameraFX.Dissolve(CameraFX.DissolveType.Dissolve);
      // A realtime wait is needed because timeScale is 0 here; a scaled wait would never end.
      yield return new WaitForSecondsRealtime(1.0f);

      CameraController.CameraGrayscale.Bloom(false);
      CameraController.EnableGrayscale(false);

      GameData.Instance.SetUpgradeValue(Upgrade.zone_index, zoneData.Index);
      GameData.Instance.SetUpgradeValue(Upgrade.floor_number, zoneData.FloorNumber);

      for (int i = 0; i < Avatars.Count; ++i)
      {
        MoverExt moverExt = Avatars[i].GetExtension<MoverExt>();
        // Uses Avatars from the last UpdateGlobalVariables and expects each avatar to have a
        // MoverExt.
        moverExt.Reset();
      }

      Zone.Shutdown();
      // A GameObject argument selects Unity's Object.Destroy, not the static Destroy(Entity)
      // above.
      Destroy(Zone.gameObject);

      if(mGlobalZone.Value != null)
      {
        // The zone entity from the previous OnZoneLoadEnd goes through DestroyEntity, which puts
        // it in the shutdown list that is flushed just below.
        DestroyEntity(mGlobalZone.Value);
        mGlobalZone.SetValue(null);
      }

      // destroy old entity instances
      for (int i = 0; i < mShutdownEntities.Count; ++i)
      {
        // Same recycle-or-destroy flush as in Process; the destroyed GameObjects are then removed
        // right away.
        Entity entity = mShutdownEntities[i];

        //  if no recycle if we can destroy it
        if (!Game.Instance.PoolManager.Recycle(entity) && entity.Destroy())
        {
          //  Destroy now
          mDestroyedEntities.Add(entity);
        }
      }
      mShutdownEntities.Clear();

      for (int i = 0; i < mDestroyedEntities.Count; ++i)
      {
        Destroy(mDestroyedEntities[i].gameObject);
      }
      mDestroyedEntities.Clear();

      // The live list is left empty; OnCurrentRoomChanged fills it again from the avatars and the
      // new room.
      mAllEntities.Clear();

      // delay...
      AsyncOperation unloadOperation = Resources.UnloadUnusedAssets();
      // Yields one frame at a time until the asset unload finishes.
      while (!unloadOperation.isDone)
      {
        yield return null;
      }

      // load new zone
      ZoneSeed = MasterSeed + zoneData.FloorNumber;
      // ZoneSeed = MasterSeed + FloorNumber; for example, master seed 1000 on floor 3 gives 1003,
      // so the same master seed reseeds each floor the same way.
      Rand.Initialize(ZoneSeed);
      mGlobalSeed.SetValue(ZoneSeed);

      Debug.LogFormat("Loading Zone {0} with seed {1}", zoneData.name, ZoneSeed);

      GameObject zoneObject = new GameObject();
      Zone = zoneObject.AddComponent<Zone>();
      Zone.gameObject.name = string.Format("Zone: {0}", zoneData.name);
      // Parented under the Game object, keeping local transform values (worldPositionStays false).
      Zone.transform.SetParent(Game.Instance.transform, false);
      Zone.Initialize(zoneData);

      // broadcast
      FireEvent(new SimulationEvent.ZoneLoadBegin(Zone));

      // save as necessary
      switch (Zone.Data.LoadBehavior)
      {
        // AutoSave also fires an AutoSave event; Save writes the data without an event.
        case ZoneData.LoadBehaviorType.AutoSave:
          GameData.Instance.AutoSave(this, Zone.Data.Mode);
          FireEvent(new SimulationEvent.AutoSave());
          break;

        case ZoneData.LoadBehaviorType.Save:
          GameData.Instance.Save();
          break;
        case ZoneData.LoadBehaviorType.None:
          break;
      }

      // Waits one frame after ZoneLoadBegin before the zone starts loading rooms.
      yield return null;

      // load the zone
      Zone.Load(direction, hint);
    }

    /// <summary>
    /// Plays each avatar's arrival animation in turn, with realtime waits per player (Up 0.5 s,
    /// Down 1.8 s, None sets the dead state without waiting). It then spawns the zone entity, fires
    /// ZoneLoadEnd, resets FrameCount and unpauses. ZoneLoadComplete follows 1.4 real seconds
    /// later.
    /// </summary>
    public IEnumerator OnZoneLoadEnd(Zone zone, Direction direction)
    {
      Duration = 0.0f;
      CameraController.ResetZoom();
      CameraController.CameraFX.Dissolve(CameraFX.DissolveType.Undissolve);
      
      for (int i = 0; i < PlayerCount; ++i)
      {
        SimulationPlayer player = GetPlayerByIndex(i);
        if (player.Avatar != null)
        {
          switch (direction)
          {
            case Direction.Up:
              player.Avatar.SetAnimationTrigger("spawn");
              yield return new WaitForSecondsRealtime(0.5f);
              break;
            case Direction.Down:
              player.Avatar.SetAnimationTrigger("rise");
              yield return new WaitForSecondsRealtime(1.8f);
              break;
            case Direction.None:
              player.Avatar.SetAnimationState("dead");
              break;
            default:
              break;
          }
        }
      }

      // The zone prefab from the data, or the default prefab, is spawned under this transform and
      // stored in the Zone global, so the next LoadZone destroys it.
      mGlobalZone.SetValue(SpawnEntity(Zone.Data.Prefab ?? GameData.Instance.DefaultZonePrefab, Vector3.zero, Quaternion.identity, -1, null, transform));
      zone.Data.OnZoneLoad();

      // broadcast
      FireEvent(new SimulationEvent.ZoneLoadEnd(zone));

      // unpause
      FrameCount = 0;
      // Balances the Pause from LoadZone. mLoadingZone is cleared only after this, so a new load
      // cannot start until time runs again.
      Unpause();

      mLoadingZone = false;

      if(zone.Data.Achievement != null)
      {
        Game.Instance.AchievementManager.SetCompleted(zone.Data.Achievement, true);
      }
      yield return new WaitForSecondsRealtime(1.4f);

      // broadcast
      FireEvent(new SimulationEvent.ZoneLoadComplete(zone));
    }

    public void OnRoomLoaded(Room room)
    {
      // broadcast
      FireEvent(new SimulationEvent.RoomLoaded(room));
    }

    public void OnRoomHotLoaded(Room room)
    {
      // broadcast
      FireEvent(new SimulationEvent.RoomHotLoaded(room));
    }

    public void OnCurrentRoomChanged(Room room, Direction direction)
    {
      // Activates the room, flushes the pending and destroyed entities, rebuilds the live list,
      // refreshes the filtered lists, and only then calls PostActivate and broadcasts RoomChanged.
      room.Activate(direction);

      // destroy old entity instances
      for (int i = 0; i < mShutdownEntities.Count; ++i)
      {
        Entity entity = mShutdownEntities[i];

        //  if no recycle if we can destroy it
        if (!Game.Instance.PoolManager.Recycle(entity) && entity.Destroy())
        {
          //  Destroy now
          mDestroyedEntities.Add(entity);
        }
      }
      mShutdownEntities.Clear();

      for (int i = 0; i < mDestroyedEntities.Count; ++i)
      {
        Destroy(mDestroyedEntities[i].gameObject);
      }

      mDestroyedEntities.Clear();

      // Everything not re-added below stops being processed: only avatars, their pets, their child
      // entities and the room's entities become live.
      mAllEntities.Clear();

      // add entities to the simulation
      foreach (SimulationPlayer player in Players)
      {
        if (player.Avatar != null)
        {
          mAllEntities.Add(player.Avatar);

          PetOwnerExt petOwnerExt = player.Avatar.GetExtension<PetOwnerExt>();
          if (petOwnerExt != null)
          {
            foreach (PetOwnerExt.PetSlot petSlot in petOwnerExt.PetSlots)
            {
              if (petSlot.pet != null)
              {
                mAllEntities.Add(petSlot.pet);
              }
            }
          }

          // Includes inactive children. The avatar's own Entity component also matches, so it is
          // skipped to avoid adding it twice; the shared static buffer is cleared after each use.
          player.Avatar.GetComponentsInChildren<Entity>(true, sTempEntities);
          foreach (Entity entity in sTempEntities)
          {
            if (entity != player.Avatar && entity.IsDestroyed == false)
            {
              mAllEntities.Add(entity);
            }
          }
          sTempEntities.Clear();
        }
      }

      // Entity components under the room, inactive ones included, become live unless they are
      // already marked destroyed.
      room.GetComponentsInChildren(true, sTempEntities);
      foreach (Entity entity in sTempEntities)
      {
        if (entity.IsDestroyed == false)
        {
          mAllEntities.Add(entity);
        }
      }
      sTempEntities.Clear();

      UpdateGlobalVariables();
      room.PostActivate(direction);

      // broadcast
      FireEvent(new SimulationEvent.RoomChanged(room, direction));
    }

    /// <summary>
    /// Returns false once the cap is reached. Otherwise it creates a child object named from the
    /// 1-based count, for example "Player 1", with the next player ID.
    /// </summary>
    public bool CreatePlayer()
    {
      if (PlayerCount < kMaxPlayerCount)
      {
        GameObject newPlayer = new GameObject(string.Format("Player {0}", PlayerCount + 1));
        newPlayer.transform.SetParent(transform);

        SimulationPlayer player = newPlayer.AddComponent<SimulationPlayer>();
        player.Initialize(mNextPlayerID++);

        Players.Add(player);

        return (true);
      }

      return (false);
    }

    public void RebuildNavMesh()
    {
      // Only flags the rebuild; it happens after the next one-second check in LateUpdate.
      mNeedsNavMeshUpdate = true;
    }
    public void RebuildNavMeshNow()
    {
      mNeedsNavMeshUpdate = true;
      // Setting the timer to the threshold means the first LateUpdate with nonzero deltaTime
      // passes the check and rebuilds.
      mNavMeshUpdateTimer = kNavMeshUpdateFrequency;
    }
    #endregion

    public delegate void EventHandler(SimulationEvent simEvent);

    /// <summary>
    /// Post-incremented in CreatePlayer, so the first player gets ID 0.
    /// </summary>
    private int mNextPlayerID;
  }
}
