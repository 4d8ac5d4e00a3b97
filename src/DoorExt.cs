/*
 * Animates a door from its room's door state, an interactable flag or a manual override. Process
 * picks a state each tick and fires the closing or opening trigger and event only when it changes.
 * AnimationComplete then announces that state and rebuilds the nav mesh. On death, the matching
 * door loader of the neighbouring room is set to shut down when activated.
 */
using System;
using UnityEngine;

namespace Landetor
{
	public class DoorExt : Extension
	{
		#region Types

		public enum DoorType
		{
			None,
			Normal,
			Iron,
			Rock,
			Locked,
			Hidden,
			Secret,
			Unused,
			Crystal
		}

		public enum StateType
		{
			None,
			Closed,
			Open
		}

		#endregion

		#region Fields

		[SerializeField]
		private DoorType m_type;

		[SerializeField]
		private Direction m_direction;

		[SerializeField]
		private StateType m_stateOverride;

		/// <summary>
		/// Starts Open; Initialize sets Closed for Locked and Iron doors, so the first Process that
		/// picks Open plays the opening animation and fires its events.
		/// </summary>
		private StateType mState = StateType.Open;
		private Animator mAnimator;

		#endregion

		#region Properties

		[BehaviorProperty]
		public DoorType Type
		{
			get { return m_type; }
			set { m_type = value; }
		}

		[BehaviorProperty]
		public Direction Direction
		{
			get { return m_direction; }
		}

		[BehaviorProperty]
		public StateType StateOverride
		{
			get { return m_stateOverride; }
			set { m_stateOverride = value; }
		}

		public Room Room { get; set; }

		#endregion

		public override void Initialize()
		{
			mAnimator = GetComponentSafe<Animator>();
			if( Type == DoorType.Locked || Type == DoorType.Iron )
			{
				mState = StateType.Closed;
				if( gameObject.activeInHierarchy )
				{
					mAnimator?.SetBool( "closed", true );
				}
			}

			Entity.RegisterEvent( EntityEvent.EventType.Dies, OnDies );
		}

		private void OnDies( Entity target, EntityEvent entityEvent )
		{
			Room neighbor;
			if( Room.Neighbors.TryGetValue( m_direction, out neighbor ) )
			{
				// The neighbour's loader is taken from the opposite side and told to reload on
				// shutdown only when this door is Locked.
				DoorLoader doorLoader = neighbor.GetDoorLoader( m_direction.Opposite() );
				if( doorLoader != null )
				{
					doorLoader.ShutdownOnActivate = true;
					doorLoader.ReloadOnShutdown = Type == DoorType.Locked;
				}
			}
		}

		public override void Process()
		{
			// A non-None override pins the animator's closed flag and skips state tracking, so no
			// events fire while it is set.
			if( m_stateOverride != StateType.None )
			{
				mAnimator?.SetBool( "closed", m_stateOverride == StateType.Closed );
				return;
			}

			StateType state = StateType.Open;
			// A closed room wins; otherwise an interactive InteractableExt keeps the door closed.
			if( Room != null && Room.DoorState == global::Landetor.Room.DoorStateType.Closed )
			{
				state = StateType.Closed;
			}
			else
			{
				var interactable = Entity.GetExtension<InteractableExt>();
				if( interactable != null && interactable.Interactive )
				{
					state = StateType.Closed;
				}
			}

			if( state != mState )
			{
				mState = state;
				switch( state )
				{
					case StateType.Closed:
						mAnimator?.SetTrigger( "closing" );
						mAnimator?.SetBool( "closed", true );
						Game.Instance.Simulation.FireEvent( new SimulationEvent.DoorClosing( Entity ) );
						break;

					case StateType.Open:
						mAnimator?.SetTrigger( "opening" );
						mAnimator?.SetBool( "closed", false );
						Game.Instance.Simulation.FireEvent( new SimulationEvent.DoorOpening( Entity ) );
						break;
				}
			}
			else
			{
				// With no change, the closed flag is set again each tick, which brings the
				// animator back in line after an override is cleared.
				mAnimator?.SetBool( "closed", mState == StateType.Closed );
			}
		}

		/// <summary>
		/// Reports the state recorded by the last change in Process; both branches rebuild the nav
		/// mesh.
		/// </summary>
		public void AnimationComplete()
		{
			switch( mState )
			{
				case StateType.Closed:
					Entity.FireEvent( new EntityEvent.Closed( transform.position ) );
					Game.Instance.Simulation.FireEvent( new SimulationEvent.DoorClosed( Entity ) );
					Game.Instance.Simulation.RebuildNavMesh();
					break;

				case StateType.Open:
					Entity.FireEvent( new EntityEvent.Opened( transform.position ) );
					Game.Instance.Simulation.FireEvent( new SimulationEvent.DoorOpened( Entity ) );
					Game.Instance.Simulation.RebuildNavMesh();
					break;
			}
		}
	}
}
