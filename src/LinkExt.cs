/*
 * Pairs an entity with a spawned partner, and each keeps a reference to the other. The partner is
 * moved to this entity's position every Process. It is killed when this entity dies, or when this
 * entity shuts down with m_unlinkOnShutdown set. If the partner dies first, it is only forgotten.
 * Initialize links once, after a chance roll on the Layout random stream.
 */
using UnityEngine;

namespace Landetor
{
	public class LinkExt : Extension
	{
		//=============================================================================

		// Serialized Fields

		[Restorable, SerializeField]	private bool m_unlinkOnShutdown = true;

		[Range( 0.0f, 1.0f )]
		[Restorable, SerializeField]	private float m_linkChance;
		[Restorable, SerializeField]	private Entity m_link;

		//=============================================================================

		// Extension Functions
		
		public override void Initialize()
		{
			using ( new Rand.Scope( Rand.StateType.Layout ) )
			{
				// Without a prefab in m_link, the chance roll is never made.
				if ( m_link != null && Rand.Chance( m_linkChance ) )
				{
					Link();
				}
			}
		}
		//-------------------------------------------------------------------------	
		public override void Process()
		{
			if ( Entity.Link != null )
			{
				Entity.Link.transform.position = Entity.transform.position;
			}
		}
		//-------------------------------------------------------------------------	
		public override void Shutdown()
		{
			if ( m_unlinkOnShutdown )
			{
				Unlink();
			}
		}

		//=============================================================================

		// Functions

		public void Link()
		{	
			// Calling Link again while a partner exists does nothing.
			if ( Entity.Link != null )
			{
				return;
			}
			Entity.RegisterEvent( EntityEvent.EventType.Dies, OnDies );
			// The partner spawns with this entity's position, player, owner and parent, and its
			// own Link points back here.
			Entity.Link = Game.Instance.Simulation.SpawnEntity( m_link, Entity.Position, Quaternion.identity,
				Entity.PlayerID, Owner, transform.parent );
			Entity.Link.RegisterEvent( EntityEvent.EventType.Dies, OnLinkDies );
			Entity.Link.Link = Entity;
		}
		//-------------------------------------------------------------------------	
		public void Unlink( Entity killer = null )
		{
			// Unregister reads Entity.Link, so it has to run before the link is cleared.
			if ( Entity.Link != null )
			{
				Unregister();

				Entity.Link.Link = null;
				Entity.Link.KillerSource = killer;
				// Unlinking kills the partner and passes on the killer, which is null when called
				// from Shutdown.
				Entity.Link.Alive = false;
				Entity.Link = null;
			}
		}
		//-------------------------------------------------------------------------	
		private void Unregister()
		{
			Entity.UnregisterEvent( EntityEvent.EventType.Dies, OnDies );
			Entity.Link.UnregisterEvent( EntityEvent.EventType.Dies, OnLinkDies );
		}

		//=============================================================================

		// Entity Event Handlers
		
		private void OnDies( Entity target, EntityEvent entityEvent )
		{
			Unlink( ( entityEvent as EntityEvent.Dies ).Killer );
		}
		//-------------------------------------------------------------------------	
		private void OnLinkDies( Entity target, EntityEvent entityEvent )
		{
			// The partner died on its own: handlers are dropped and the reference is cleared, but
			// this entity is left alive.
			Unregister();
			Entity.Link = null;
		}
	}
}
