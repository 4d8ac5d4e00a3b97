/*
 * Spawns an entity's loot from spawn tables and throws each spawned entity away from the drop
 * point. Tables come from the inspector, plus an optional LootContainer, which may be looked up by
 * key in the zone data. Drop spawns every plain table and one weighted pick. Each spawn asks
 * BinSpawn for a position built from the stored drop point. Scatter then moves the loot by the
 * drop direction, turning around walls found on the nav mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Landetor
{
	public class LootExt : Extension
	{
		//=============================================================================

		// Data Types
		
		public enum DropDirection
		{
			Scatter,
			FarScatter,
			Forward,
			FarForward,
			None,
			InPlace,
			Fall,
			Center,
			Custom,
			Missile,
		}
		public enum OwnerType
		{
			Self,
			Owner,
			Root,
			None
		}

		//=============================================================================

		// Static Functions

		private static List<LootExt>	sLootExts = new List<LootExt>( 2 );

		/// <summary>
		/// A named lookup returns the first LootExt whose name matches, or null if none does. An
		/// empty or null name returns the entity's first LootExt. sLootExts is a shared buffer
		/// refilled on every call.
		/// </summary>
		public static LootExt GetLootExtByName( Entity entity, string name )
		{
			LootExt lootExt = null;

			if ( string.IsNullOrEmpty( name ) == false )
			{
				entity.GetExtensions<LootExt>( sLootExts );
				foreach ( var ext in sLootExts )
				{
					if ( ext.Name == name )
					{
						lootExt = ext;
						break;
					}
				}
			}
			else
			{
				lootExt = entity.GetExtension<LootExt>();
			}

			return lootExt;
		}

		//=============================================================================

		// Serialized Fields
		
		[SerializeField]	private string		m_name;
		[SerializeField]	private DropDirection	m_direction;
		[SerializeField]	private float		m_stagger;
		[SerializeField]	private bool		m_asMinion;
		[SerializeField]	private OwnerType	m_owner;
		[SerializeField]	private Vector2		m_minScatter = Vector2.one;
		[SerializeField]	private Vector2		m_maxScatter = Vector2.one * 2.0f;
		[SerializeField]	private Vector3		m_offset;

		[SerializeField]	private string		m_externalLootKey;
		[SerializeField]	private LootContainer	m_externalLoot;

		[SerializeField] private List<Spawner.SpawnTable> m_spawnTables = new List<Spawner.SpawnTable>();
		[SerializeField] private List<Spawner.WeightedSpawnTable> m_weightedSpawnTables = new List<Spawner.WeightedSpawnTable>();

		//=============================================================================

		// Restorable Fields
		
		[Restorable]	private Vector3 mPosition;

		[Restorable]	private Space mSpace = Space.Self;

		//=============================================================================

		// Nested Functions

		private bool BinSpawn( Spawner.SpawnData spawnData, out Vector3 position, out Transform parent )
		{
			// In Self space, the stored position plus offset is read relative to the entity.
			// mPosition (0, 0, 2) with zero offset lands two units along the entity's forward,
			// scaled by its transform. Returning true always lets the spawn proceed, with no
			// parent.
			position = mPosition + m_offset;
			if ( mSpace == Space.Self )
			{
				position = Entity.transform.TransformPoint( position );
			}
			parent = null;

			return true;
		}

		//=============================================================================

		// Properties

		public string Name { get { return m_name; } }

		public List<Spawner.SpawnTable> SpawnTables { get { return m_spawnTables; } }
		public List<Spawner.WeightedSpawnTable> WeightedSpawnTables { get { return m_weightedSpawnTables; } }

		public LootContainer ExternalLoot { get { return m_externalLoot; } 
			set
			{
				// Assigning appends the container's tables to the current lists, so assigning the
				// same container twice duplicates them. Null is stored but adds nothing.
				m_externalLoot = value;
				if ( m_externalLoot != null )
				{
					foreach ( var sd in m_externalLoot.SpawnTables )
						m_spawnTables.Add( sd );

					foreach ( var ws in m_externalLoot.WeightedSpawnTables )
						m_weightedSpawnTables.Add( ws );
				}
			}
		}

		//=============================================================================

		// Extension Functions

		public override void Initialize()
		{
			// A key overrides the container set in the inspector. Its tables are appended, so the
			// lists hold both the inspector tables and the container's.
			if ( string.IsNullOrEmpty( m_externalLootKey ) == false )
			{
				m_externalLoot = Game.Instance.Simulation.Zone.Data.GetLootContainer( m_externalLootKey );
			}
			if ( m_externalLoot != null )
			{
				foreach ( var sd in m_externalLoot.SpawnTables )
					m_spawnTables.Add( sd );

				foreach ( var ws in m_externalLoot.WeightedSpawnTables )
					m_weightedSpawnTables.Add( ws );
			}
		}
		
		//=============================================================================

		// Functions
		
		public bool Drop()
		{
			// None drops nothing and returns false. Any other direction returns true, even when
			// every table is empty.
			if ( m_direction != DropDirection.None )
			{
				Spawn( SpawnTables );
				Spawn( WeightedSpawnTables );

				return true;
			}
			return false;
		}
		//-------------------------------------------------------------------------	
		public bool Drop( Vector3 position, Space space )
		{
			// The position and space are restorable and persist, so later parameterless calls to
			// Drop reuse them.
			mPosition = position;
			mSpace = space;

			return Drop();
		}
		//-------------------------------------------------------------------------	
		private void Spawn( List<Spawner.SpawnTable> spawnTables )
		{
			foreach ( var table in spawnTables )
			{
				Spawn( table );
			}
		}
		//-------------------------------------------------------------------------	
		private void Spawn( List<Spawner.WeightedSpawnTable> weightedSpawnTables )
		{
			Spawner.WeightedSpawnTable table;
			// Only one weighted table is spawned per Drop, chosen by weight. If none is chosen,
			// nothing spawns.
			if ( Rand.GetWeightedElement( weightedSpawnTables, out table ) )
			{
				Spawn( table.spawnTable );
			}
		}
		//-------------------------------------------------------------------------	
		private void Spawn( Spawner.SpawnTable spawnTable )
		{
			Spawner.SpawnTable.PreSpawnCallback pre = BinSpawn;
			Spawner.SpawnTable.PostSpawnCallback post = spawnable =>
			{
				if ( spawnable is Entity )
				{
					Entity loot = spawnable as Entity;
					if ( m_asMinion )
					{
						loot.AddTag( (Tag)"minion" );
					}
					Scatter( loot );
				}
			};

			// None, or any unlisted owner type, gives the spawns a null owner.
			Entity owner = m_owner == OwnerType.Self ? Entity :
							m_owner == OwnerType.Owner ? Owner :
							m_owner == OwnerType.Root ? Root : null;

			// An inactive GameObject cannot run coroutines, so its tables spawn at once and the
			// stagger is ignored.
			if ( gameObject.activeInHierarchy )
				StartCoroutine( spawnTable.SpawnCoroutine( pre, post, owner, m_stagger ) );
			else
				spawnTable.Spawn( pre, post, owner );
		}
		//-------------------------------------------------------------------------	
		private void Scatter( Entity loot )
		{
			MoverExt mover = loot.GetExtension<MoverExt>();
			if ( mover != null )
			{
				// This gives a random unit direction on the ground plane; each case below decides
				// whether and how to use it.
				Vector2 scatter = Rand.InsideUnitCircle.normalized;

				Vector3 delta = Vector3.zero;
				switch ( m_direction )
				{
					case DropDirection.Scatter:
						delta = new Vector3(
							scatter.x * Rand.Range( 2.0f, 6.0f ),
							0.0f,
							scatter.y * Rand.Range( 2.0f, 4.0f ) );
						break;
					case DropDirection.FarScatter:
						// FarScatter reaches 8 to 16 along x and 2 to 8 along z.
						delta = new Vector3(
							scatter.x * Rand.Range( 8.0f, 16.0f ),
							0.0f,
							scatter.y * Rand.Range( 2.0f, 8.0f ) );
						break;
					case DropDirection.Forward:
						// Forward uses the dropper's facing at a fixed distance of 5, or 15 for
						// FarForward.
						delta = transform.forward * 5.0f;
						break;
					case DropDirection.FarForward:
						delta = transform.forward * 15.0f;
						break;
					case DropDirection.Fall:
						{
							// Fall raises the loot 40 units and jumps it. delta stays zero, so no
							// launch follows, and the same holds for Center and InPlace.
							loot.transform.position += Vector3.up * 40.0f;
							mover.Jump( Vector3.up );
						}
						break;
					case DropDirection.Center:
						loot.transform.position = Vector3.zero;
						break;
					case DropDirection.Custom:
						// Taking absolute values keeps x and z non-negative in world space.
						// Scatter (-0.6, 0.8) with ranges 1 to 2 and picks of 1.5 gives (0.9, 0,
						// 1.2).
						delta = new Vector3(
							Mathf.Abs( scatter.x ) * Rand.Range( m_minScatter.x, m_maxScatter.x ),
							0.0f,
							Mathf.Abs( scatter.y ) * Rand.Range( m_minScatter.y, m_maxScatter.y ) );
						break;
					case DropDirection.Missile:
						Debug.LogError( "Unable to drop Missile loot with a MoverExt!" );
						break;
				}

				Color[] debugColors = { Color.red, Color.green, Color.yellow, Color.white, Color.blue, Color.cyan };

				// A zero offset skips both the wall check and the launch.
				if ( delta.magnitude > 0.0f )
				{
					// See if we have a wall in the way
					const int kMaxScatterAttempts = 6;
					// Six tries, turning 60 degrees after each blocked one, cover a full circle.
					// If the sixth ray is also blocked, delta is cut to end at that hit point.
					for ( int i = 0; i < kMaxScatterAttempts; ++i )
					{
						// Create both a path and obstacle filter since we don't know what type of loot we're dropping
						NavMeshHit hit;

						// The ray is tested against the air agent type's nav mesh across all
						// areas.
						if ( NavMesh.Raycast( loot.Position, loot.Position + delta,
							out hit, new NavMeshQueryFilter { areaMask = NavMesh.AllAreas, agentTypeID = MoverExt.AirAgentTypeID } ) == false )
						{	// No obstacle, we're good
							break;
						}

						// We hit an obstacle, rotate 60 degrees, then try again
						Debug.DrawLine( loot.Position, loot.Position + delta, debugColors[ i ], 1.0f );

						if ( i == 5 )
						{	// Last attempt, so just clamp it
							delta = hit.position - loot.Position;
						}
						else
						{
							Quaternion rotation = Quaternion.Euler( 0.0f, 60.0f, 0.0f );
							delta = rotation * delta;
						}
					}


					// Set the Height, just in case it spawned under ground
					loot.transform.position = loot.transform.position + new Vector3( 0.0f, 1.0f, 0.0f );

					// All the extra stuff is causing it to appear in the ground
					Vector3 position = Simulation.GetNearestWalkablePosition( loot.Position + delta, loot.AgentTypeID );

					// The final target is snapped to the walkable mesh for the loot's own agent
					// type and then launched.
					mover.Launch( position, Rand.Range( 4, 5 ), 75.0f, false );
				}
			}
			ProjectileExt p = loot.GetExtension<ProjectileExt>();
			// Missile loot, mover or not, is fired by this entity and seeks the first avatar with
			// a value of 200.
			if ( p != null && m_direction == DropDirection.Missile )
			{
				p.Firer = Entity;
				p.ExplosiveSeek( Game.Instance.Simulation.Avatars[ 0 ], 200.0f );
			}
		}
	}
}
