/*
 * Moves a character through its ColliderExt rigidbody: walking toward a target point or along a
 * direction, jumps, ballistic launches, shoves, timed slows, teleports, following or orbiting
 * another entity, and optional nav mesh path following. Public calls such as Jump, Launch, Shove
 * and Slow only set state fields and apply an initial force. Process handles follow, orbit,
 * freezing, direction locking and animation values. FixedProcess advances the airborne stage,
 * detects landing with box casts, applies jump, gravity and launch forces, and then adds the
 * velocity from GetVelocity, which takes waypoints from a queue that it refills from a nav mesh
 * path on a timer. Initialize must run before the other methods, because it fetches the sibling
 * extensions and creates the path and the queue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

namespace Landetor
{
	[RequireComponent(typeof(ColliderExt))]
	public class MoverExt : Extension
	{
		/// <summary>
		/// Bit flags tested with a bitwise AND against MoveType; each action method returns false
		/// when its bit is clear, except where a force or ignoreRestrictions argument skips the
		/// check.
		/// </summary>
		[System.Flags]
		public enum MovementType : short
		{
			Move = 1 << 0,
			Jump = 1 << 1,
			Launch = 1 << 2,
			Shove = 1 << 3,
			Teleport = 1 << 4,
			Fall = 1 << 5,
			Follow = 1 << 6,
			Orbit = 1 << 7,
			Slow = 1 << 8,
			Track = 1 << 9,
		}

		/// <summary>
		/// Airborne arc tracked in FixedProcess: None becomes Rising while not grounded with upward
		/// velocity, Rising becomes Falling once vertical velocity is zero or below, and only
		/// Falling enables the landing box cast that sets it back to None.
		/// </summary>
		public enum BallisticStage
		{
			None,
			Rising,
			Falling,
		}

		public enum MoveStatus
		{
			Stopped,
			Moving,
			Blocked,
		}

		/// <summary>
		/// Waypoint consumed by GetVelocity: a Move entry is steered at until within
		/// m_targetDistanceThreshold, and a Launch entry is dequeued at once and handed to Launch.
		/// </summary>
		public struct Move
		{
			public enum MoveType
			{
				Move,
				Launch,
			}

			public MoveType Type;
			public Vector3 Position;

			public Move(MoveType type, Vector3 position)
			{
				Type = type;
				Position = position;
			}
		}

		[EnumFlags, Restorable, SerializeField] private MovementType m_moveType = MovementType.Move | MovementType.Jump | MovementType.Launch | MovementType.Fall;
		[Restorable, SerializeField] private float m_walkSpeedMultiplier = 2.0f;
		[Restorable, SerializeField] private float m_maximumSpeed;
		/// <summary>
		/// Used once in Setup, which adds a random offset in [-variance, variance]; with speed 5
		/// and variance 1 the result lies between 4 and 6.
		/// </summary>
		[Restorable, SerializeField] private float m_maximumSpeedVariance = 0.0f;
		[Restorable, SerializeField] private float m_gravityMultiplier = 1.0f;
		[Restorable, SerializeField] private bool m_flying = false;
		/// <summary>
		/// Layers hit by both the landing and the slipping box casts in FixedProcess.
		/// </summary>
		[Restorable, SerializeField] private LayerMask m_landingMask = LayerHelper.CreateLayerMask(new Layer[] { Layer.Default, Layer.Dynamic });
		[Restorable, SerializeField] private bool m_isMovementEnabled = true;
		[Restorable, SerializeField] private bool m_faceTarget;
		/// <summary>
		/// Distance under which a queued waypoint or a direct move target counts as reached.
		/// </summary>
		[Restorable, SerializeField] private float m_targetDistanceThreshold = 0.2f;
		[Restorable, SerializeField] private ParticleSystem m_jumpEmitter;

		// Follow-specific
		[Header("Follow"), Restorable, SerializeField] private Entity m_followTarget;
		[Restorable, SerializeField] private float m_followSpeed = 20.0f;
		[Restorable, SerializeField] private Vector3 m_followOffset;
		[Restorable, SerializeField] private Space m_followSpace;

		// Orbit-specific
		[Header("Orbit"), Restorable, SerializeField] private Entity m_orbitTarget;
		[Restorable, SerializeField] private float m_orbitSpeed = 5.0f;
		[Restorable, SerializeField] private float m_orbitDecay = 0.0f;

		// Navigation
		[Header("Navigation"), Restorable, SerializeField] private bool m_useNavMesh;

		/// <summary>
		/// Local-space jump force, applied as an impulse in Jump and then shaped over time in
		/// FixedProcess; zeroed by Reset and on landing.
		/// </summary>
		[Restorable] private Vector3 mJumpForce = Vector3.up * 100.0f;
		[Restorable] private BallisticStage mBallisticStage;
		[Restorable] private bool mSlipping;
		[Restorable] private bool mIsMovementFrozen;
		[Restorable] private bool mIsMovementDirectionLocked;
		/// <summary>
		/// Set to 1 by Jump and reduced by the step time in every FixedProcess step while positive;
		/// it weights the jump forces and decides whether Land succeeds.
		/// </summary>
		[Restorable] private float mJumpAccumulator;
		/// <summary>
		/// Nonzero while a launch is in flight; it blocks new jumps and launches, suppresses
		/// walking forces and adds extra downward acceleration.
		/// </summary>
		[Restorable] private float mBallisticSpeed;
		/// <summary>
		/// Seconds left of a shove, counted down in Process; while positive FixedProcess applies no
		/// gravity or walking force of its own.
		/// </summary>
		[Restorable] private float mShoveDuration;
		/// <summary>
		/// Zero means the locked direction has not been captured yet; Process fills it once after
		/// the lock is turned on.
		/// </summary>
		[Restorable] private Vector3 mLockedMoveDir;
		/// <summary>
		/// Scales the final walking velocity; Slow sets it and a tween brings it back to 1.
		/// </summary>
		[Restorable] private float mMaximumSpeedMultiplier = 1.0f;
		[Restorable] private Tween mSlowTween;
		/// <summary>
		/// Seconds until the nav mesh path is recalculated; zero makes the next GetVelocity call
		/// repath at once.
		/// </summary>
		[Restorable] private float mRepathTimer;

		/// <summary>
		/// Null means there is no move target; GetVelocity clears it when the target or the end of
		/// the queued route is reached.
		/// </summary>
		[Restorable] private Vector3? mMoveTarget;
		[Restorable] private Vector3 mMoveDirection;
		[Restorable] private Vector3 mJumpMoveDirection;
		[Restorable] private bool mTargetReached;

		ColliderExt mColliderExt;
		FacingExt mFacingExt;
		NavMeshPath mPath;
		/// <summary>
		/// Interval in seconds between nav mesh path recalculations in GetVelocity.
		/// </summary>
		readonly float kRepathTime = 0.25f;

		Queue<Move> mMoves;

		/// <summary>
		/// Shared by every instance and used only by CanReach, so each call overwrites the result
		/// of the one before.
		/// </summary>
		static NavMeshPath sPath;

		/// <summary>
		/// The movement type that is allowed for this character.
		/// </summary>
		[ModifiableValue]
		public MovementType MoveType
		{
			// The serialized flags pass through the entity's modified value lookup as a short, the
			// enum's underlying type, and are cast back.
			get { return (MovementType)Entity.GetModifiedValue(typeof(MoverExt), nameof(MoveType), (short) m_moveType); }
			set { m_moveType = value; }
		}

		public float DefaultMaximumSpeed
		{
			get { return m_maximumSpeed; }
		}

		/// <summary>
		/// The maximum speed of the character in meters per second.
		/// </summary>
		[ModifiableValue]
		public float MaximumSpeed
		{
			get { return Entity.GetModifiedValue(typeof(MoverExt), nameof(MaximumSpeed), m_maximumSpeed); }
		}

		[ModifiableValue]
		public float WalkSpeedMultiplier
		{
			get { return Entity.GetModifiedValue(typeof(MoverExt), nameof(WalkSpeedMultiplier), m_walkSpeedMultiplier); }
		}

		[BehaviorProperty]
		public float GravityMultiplier
		{
			get { return m_gravityMultiplier; }
			set { m_gravityMultiplier = value; }
		}

		/// <summary>
		/// Is the character allowed to move on their own.
		/// </summary>
		[BehaviorProperty, ModifiableValue]
		public bool IsMovementEnabled
		{
			get { return Entity.GetModifiedValue(typeof(MoverExt), nameof(IsMovementEnabled), m_isMovementEnabled); }
			set { m_isMovementEnabled = value; }
		}

		/// <summary>
		/// Should the mover rotate towards the direction of movement.
		/// </summary>
		[BehaviorProperty]
		public bool FaceTarget
		{
			get { return m_faceTarget; }
			set { m_faceTarget = value; }
		}
		public ParticleSystem JumpEmitter { get { return m_jumpEmitter; } }
		
		/// <summary>
		/// The entity to follow.
		/// </summary>
		[BehaviorProperty]
		public Entity FollowTarget
		{
			get { return m_followTarget; }
			set { m_followTarget = value; }
		}

		[BehaviorProperty]
		public float FollowSpeed
		{
			get { return m_followSpeed; }
			set { m_followSpeed = value; }
		}

		[BehaviorProperty]
		public Vector3 FollowOffset
		{
			get { return m_followOffset; }
			set { m_followOffset = value; }
		}

		/// <summary>
		/// The entity to orbit.
		/// </summary>
		[BehaviorProperty]
		public Entity OrbitTarget
		{
			get { return m_orbitTarget; }
			set { m_orbitTarget = value; }
		}

		/// <summary>
		/// How quickly to orbit the target in degrees per second.
		/// </summary>
		[ModifiableValue]
		public float OrbitSpeed
		{
			get { return Entity.GetModifiedValue(typeof(MoverExt), nameof(OrbitSpeed), m_orbitSpeed); }
		}

		/// <summary>
		/// How quickly the object should move towards the target when in orbit mode.
		/// </summary>
		[ModifiableValue]
		public float OrbitDecay
		{
			get { return Entity.GetModifiedValue(typeof(MoverExt), nameof(OrbitDecay), m_orbitDecay); }
		}

		/// <summary>
		/// For CPUs use the nav mesh for path finding rather than moving straight towards the target.
		/// </summary>
		[BehaviorProperty]
		public bool UseNavMesh
		{
			get { return m_useNavMesh; }
			set { m_useNavMesh = value; }
		}

		/// <summary>
		/// Is the character allowed to move at all.
		/// </summary>
		[BehaviorProperty]
		public bool IsMovementFrozen
		{
			get { return mIsMovementFrozen; }
			set { mIsMovementFrozen = value; }
		}

		/// <summary>
		/// Lock the movement direction of a character to their current direction could be used for charge attacks.
		/// </summary>
		[BehaviorProperty]
		public bool IsMovementDirectionLocked
		{
			get { return mIsMovementDirectionLocked; }
			set
			{
				if (!value)
				{
					mLockedMoveDir = Vector3.zero;
				}

				mIsMovementDirectionLocked = value;
			}
		}

		public Vector3? MoveTarget
		{
			get { return mMoveTarget; }
			// With the nav mesh enabled the assigned point is replaced by the nearest walkable
			// position for this entity's agent type before it is stored.
			set { mMoveTarget = m_useNavMesh ? Simulation.GetNearestWalkablePosition(value.Value, Entity.AgentTypeID) : value; }
		}

		public Vector3 MoveDirection
		{
			get { return mMoveDirection; }
			set { mMoveDirection = value; }
		}

		[BehaviorProperty]
		public bool IsMovingNorth
		{
			get { return mColliderExt.Velocity.z > 0.0f; }
		}

		public Vector3 JumpMoveDirection
		{
			get { return mJumpMoveDirection; }
			set { mJumpMoveDirection = value; }
		}

		public bool TargetReached
		{
			get { return mTargetReached; }
			set { mTargetReached = value; }
		}

		/// <summary>
		/// Does the mover extension have designated target to move to.
		/// </summary>
		[BehaviorProperty]
		public bool HasMoveTarget
		{
			get { return mMoveTarget.HasValue; }
		}

		/// <summary>
		/// Does the mover extension have designated target to follow.
		/// </summary>
		[BehaviorProperty]
		public bool HasFollowTarget
		{
			get { return FollowTarget != null; }
		}

		/// <summary>
		/// Does the mover extension have designated target to orbit.
		/// </summary>
		[BehaviorProperty]
		public bool HasOrbitTarget
		{
			get { return OrbitTarget != null; }
		}

		[BehaviorProperty]
		public bool IsLaunching
		{
			get { return mBallisticSpeed > 0.0f; }
		}

		[BehaviorProperty]
		public Vector3 LocalMoveDirection
		{
			// Converts the world move direction to local space by transforming a point one
			// direction away from the current position; with a zero move direction it reports
			// local up instead.
			get { return transform.InverseTransformPoint(transform.position + (mMoveDirection.sqrMagnitude == 0.0f ? Vector3.up : mMoveDirection)); }
		}

		/// <summary>
		/// Agent type IDs are read by index from the nav mesh settings: 0 small ground, 1 large
		/// ground, 3 huge ground and 2 air, so the settings must keep that order.
		/// </summary>
		public static int GroundSmallAgentTypeID
		{
			get { return NavMesh.GetSettingsByIndex(0).agentTypeID; }
		}

		public static int GroundLargeAgentTypeID
		{
			get { return NavMesh.GetSettingsByIndex(1).agentTypeID; }
		}

		public static int GroundHugeAgentTypeID
		{
			get { return NavMesh.GetSettingsByIndex(3).agentTypeID; }
		}

		public static int AirAgentTypeID
		{
			get { return NavMesh.GetSettingsByIndex(2).agentTypeID; }
		}

		public Queue<Move> Moves
		{
			get { return mMoves; }
		}

		public override void Initialize()
		{
			mFacingExt = Entity.GetExtension<FacingExt>();
			mColliderExt = Entity.GetExtension<ColliderExt>();

			mPath = new NavMeshPath();
			mMoves = new Queue<Move>();

			// The shared path is created by the first instance to initialize and reused by all
			// later ones.
			if (sPath == null)
			{
				sPath = new NavMeshPath();
			}
		}

		public override void Setup()
		{
			// Changes the serialized speed in place, so each call adds a fresh random offset to
			// the current value.
			m_maximumSpeed += Rand.Range(-m_maximumSpeedVariance, m_maximumSpeedVariance);
		}

		/// <summary>
		/// Ends any jump weighting, forces the grounded state and drops all queued waypoints.
		/// </summary>
		public override void Shutdown()
		{
			mJumpAccumulator = 0.0f;

			mColliderExt.SetGroundedState(ColliderExt.GroundedStateType.GroundedGround);
			mMoves.Clear();
		}

		/// <summary>
		/// NavMesh.Raycast returns true when the walk from the current position toward target hits
		/// a nav mesh edge first; the hit is drawn in red for one second.
		/// </summary>
		public bool IsBlocked(Vector3 target)
		{
			string agentTypeName = NavMesh.GetSettingsNameFromID(Entity.AgentTypeID);
			int agentAreaType = NavMesh.GetAreaFromName(agentTypeName);

			NavMeshHit hit;

			if (NavMesh.Raycast(transform.position, target, out hit, new NavMeshQueryFilter
			{
				areaMask = agentAreaType,
				agentTypeID = Entity.AgentTypeID,
			}))
			{
				Debug.DrawLine(transform.position, hit.position, Color.red, 1.0f);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Fails early when the target's nearest walkable point lies more than two agent radii
		/// away; with radius 0.5 a target that snaps more than 1 unit is rejected. Otherwise it
		/// computes a path between the snapped start and target, using the air agent type when
		/// flying, and accepts only a complete path.
		/// </summary>
		public bool CanReach(Vector3 target, bool flying)
		{
			var agentSettings = NavMesh.GetSettingsByID(Entity.AgentTypeID);
			Vector3 targetReal = Simulation.GetNearestWalkablePosition(target, Entity.AgentTypeID);

			if (Vector3.Distance(target, targetReal) > agentSettings.agentRadius * 2.0f)
			{
				return false;
			}

			int agentTypeID = flying ? AirAgentTypeID : Entity.AgentTypeID;

			string agentTypeName = NavMesh.GetSettingsNameFromID(agentTypeID);
			int agentAreaType = NavMesh.GetAreaFromName(agentTypeName);

			Vector3 positionReal = Simulation.GetNearestWalkablePosition(transform.position, Entity.AgentTypeID);

			if (NavMesh.CalculatePath(positionReal, targetReal, new NavMeshQueryFilter
			{
				areaMask = agentAreaType,
				agentTypeID = agentTypeID,
			}, sPath))
			{
				return sPath.status == NavMeshPathStatus.PathComplete;
			}

			return false;
		}

		/// <summary>
		/// Set the maximum speed of the character in meters per second.
		/// </summary>
		public void SetMaximumSpeed(float speed)
		{
			m_maximumSpeed = speed;
		}

		/// <summary>
		/// Clears the mover state.
		/// </summary>
		public void Clear()
		{
			// Marks the target as reached so that callers polling TargetReached see the move as
			// finished.
			mMoveTarget = null;
			mMoveDirection = Vector3.zero;
			mTargetReached = true;
			mRepathTimer = 0.0f;

			// Velocity is zeroed only on the ground, so an entity cleared in mid-air keeps its
			// arc.
			if (mColliderExt.IsGrounded)
			{
				mColliderExt.Rigidbody.velocity = Vector3.zero;
			}
		}

		/// <summary>
		/// Reset the mover back to it's default.
		/// </summary>
		public void Reset()
		{
			// Besides clearing the move target, ends any launch or jump so that FixedProcess stops
			// adding their forces.
			Clear();

			mBallisticStage = BallisticStage.None;
			mBallisticSpeed = 0.0f;
			mJumpAccumulator = 0.0f;
			mJumpForce = Vector3.zero;
			mJumpMoveDirection = Vector3.zero;
		}

		/// <summary>
		/// Teleport the entity to a position.
		/// </summary>
		public bool Teleport(Vector3 position)
		{
			// Reset runs before the move so that no jump or launch force carries over to the new
			// position.
			if ((MoveType & MovementType.Teleport) != 0)
			{
				Reset();

				Entity.SetAnimationTrigger("teleport");

				transform.position = position;
				Entity.FireEvent(new EntityEvent.Teleports(transform.position));

				return true;
			}

			return false;
		}

		/// <summary>
		/// Jump using direction and force.
		/// </summary>
		public bool Jump(Vector3 force, bool ignoreRestrictions = false)
		{
			// ignoreRestrictions skips the Jump flag, but a launch in flight always blocks the
			// jump. A zero force still fires the animation, emitter and event without any physics.
			if (ignoreRestrictions || (MoveType & MovementType.Jump) != 0)
			{
				if (mBallisticSpeed == 0.0f)
				{
					Entity.SetAnimationTrigger("jump");
					mJumpForce = force;

					if (mJumpForce.sqrMagnitude > 0.0f)
					{
						mJumpMoveDirection = mMoveDirection;

						mColliderExt.SetGroundedState(ColliderExt.GroundedStateType.NotGrounded);
						// Starts the jump weighting that FixedProcess reduces over time.
						mJumpAccumulator = 1.0f;

						// Velocity is cleared first so that the jump height does not depend on the
						// motion before the jump.
						mColliderExt.Rigidbody.velocity = Vector3.zero;
						// Scaling by mass makes the impulse change velocity by mJumpForce whatever
						// the body's mass; the force is in the entity's local space.
						mColliderExt.Rigidbody.AddRelativeForce(mJumpForce * mColliderExt.Mass * mJumpAccumulator, ForceMode.Impulse);
					}

					if (m_jumpEmitter != null)
					{
						m_jumpEmitter.Emit(1);
					}

					Entity.FireEvent(new EntityEvent.Jumps(Entity.Position));
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// End the jump if it has been going on for long enough.
		/// </summary>
		public bool Land()
		{
			// Succeeds only while the accumulator is above 0.2, which is within about 0.8 seconds
			// of Jump since it drops by one per second of fixed steps; zeroing it stops the jump
			// force weighting.
			if (mJumpAccumulator > 0.2f)
			{
				mJumpAccumulator = 0.0f;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Launch the entity to a target position.
		/// </summary>
		public bool Launch(Vector3 position, float speed, float angle, bool force = false)
		{
			// Kinematic bodies are never launched, even with force set; force skips both the
			// Launch flag and the in-flight check.
			if (!mColliderExt.Kinematic)
			{
				if (force || ((MoveType & MovementType.Launch) != 0 && mBallisticSpeed == 0.0f))
				{
					// The launch speed is kept as mBallisticSpeed, which FixedProcess reuses as
					// the scale of the extra downward acceleration.
					mBallisticSpeed = speed;
					mColliderExt.SetGroundedState(ColliderExt.GroundedStateType.NotGrounded);

					Vector3 velocity = GetBallisticVelocity(position, speed, angle);

					mColliderExt.Rigidbody.velocity = velocity;
					Debug.DrawLine(transform.position, position, Color.magenta, 2.0f);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Shove the entity in a direction.
		/// </summary>
		public bool Shove(Vector3 direction, float speed, float duration)
		{
			// Cancels any launch in flight; VelocityChange makes the push independent of mass, and
			// the shove duration pauses walking and gravity forces in FixedProcess.
			if ((MoveType & MovementType.Shove) != 0)
			{
				mBallisticSpeed = 0.0f;
				mShoveDuration = duration;

				mColliderExt.Rigidbody.velocity = Vector3.zero;
				mColliderExt.Rigidbody.AddForce(direction * speed, ForceMode.VelocityChange);
				Debug.DrawLine(transform.position, transform.position + direction.normalized * speed * mShoveDuration, Color.red, 2.0f);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Slow the entity down by a percent.
		/// </summary>
		public bool Slow(float amount, float duration)
		{
			// amount is the multiplier itself, so 0.5 halves speed and 1 leaves it unchanged. Any
			// earlier tween is killed so that only one tween writes the multiplier, and the new
			// one returns it to 1 over duration.
			if ((MoveType & MovementType.Slow) != 0)
			{
				if (mSlowTween != null)
				{
					mSlowTween.Kill();
				}

				mSlowTween = DOTween.To(() => mMaximumSpeedMultiplier, x => mMaximumSpeedMultiplier = x, 1.0f, duration);
				mMaximumSpeedMultiplier = amount;
				return true;
			}

			return false;
		}

		public override void Process()
		{
			// Follow overwrites m_maximumSpeed with distance times m_followSpeed, so the entity
			// slows as it closes in; at distance 2 with follow speed 20 the speed becomes 40.
			if (HasFollowTarget && (MoveType & MovementType.Follow) != 0)
			{
				if (m_followSpace == Space.World)
				{
					// In world space the target point sits a third of a unit behind the followed
					// entity's forward direction, plus the offset.
					mMoveTarget = m_followTarget.Position - m_followTarget.transform.forward / 3.0f + m_followOffset;
					m_maximumSpeed = Vector3.Distance(transform.position, mMoveTarget.Value) * m_followSpeed;
					transform.LookAt(m_followTarget.Position + m_followOffset);
				}
				else if (m_followSpace == Space.Self)
				{
					// In self space the offset is read in the followed entity's local frame, so it
					// turns with that entity.
					mMoveTarget = m_followTarget.transform.TransformPoint(m_followOffset);
					m_maximumSpeed = Vector3.Distance(transform.position, mMoveTarget.Value) * m_followSpeed;
					transform.LookAt(m_followTarget.Position);
				}
			}

			if (HasOrbitTarget && (MoveType & MovementType.Orbit) != 0)
			{
				// Turns around the vertical axis through the target at OrbitSpeed degrees per
				// second, then drifts toward it by OrbitDecay units per second.
				transform.RotateAround(OrbitTarget.Position, Vector3.up, OrbitSpeed * Time.deltaTime);
				transform.position = Vector3.MoveTowards(transform.position, OrbitTarget.Position, OrbitDecay * Time.deltaTime);
			}

			if (mShoveDuration > 0.0f)
			{
				mShoveDuration -= Time.deltaTime;
			}

			// Runs every frame, so changing IsMovementFrozen takes effect on the next Process
			// call.
			if (mIsMovementFrozen)
			{
				mColliderExt.ConstrainAll();
			}
			else
			{
				mColliderExt.ResetConstraints();
			}

			// The direction is captured once, toward the move target if there is one and otherwise
			// along the move direction, and stays fixed until the lock is released.
			if (mIsMovementDirectionLocked && mLockedMoveDir.sqrMagnitude == 0.0f)
			{
				mLockedMoveDir = HasMoveTarget ? (mMoveTarget.Value - Entity.transform.position).normalized : mMoveDirection;
			}

			Entity.SetAnimationState("walking", mBallisticSpeed > 0.0f || mJumpAccumulator > 0.2f || HasMoveTarget || mColliderExt.Velocity.sqrMagnitude > 0.01f);
			// The velocity-to-speed ratio is clamped between 0.5 and 4, and the divisor is at
			// least 1; at velocity 3, maximum speed 6 and multiplier 2 the value is 1.
			Entity.SetAnimationValue("walk_speed", Mathf.Min(4.0f, Mathf.Max(0.5f, mColliderExt.Velocity.magnitude / Mathf.Max(MaximumSpeed, 1.0f) * WalkSpeedMultiplier)));
		}

		public override void FixedProcess()
		{
			if (!mColliderExt.IsGrounded)
			{
				if (mBallisticStage == BallisticStage.None && mColliderExt.Velocity.y > 0.0f)
				{
					mBallisticStage = BallisticStage.Rising;
				}

				if (mBallisticStage == BallisticStage.Rising && mColliderExt.Velocity.y <= 0.0f)
				{
					mBallisticStage = BallisticStage.Falling;
				}
			}

			// Ignore other check
			if (mColliderExt.GroundedState == ColliderExt.GroundedStateType.GroundedOther && !mSlipping)
			{
				mSlipping = mColliderExt.Velocity.y < 0.0f;
			}

			if (mSlipping)
			{
				// A launch or an active jump ends slipping so that the landing logic takes over.
				if (mBallisticSpeed > 0.0f || mJumpAccumulator > 0.0f)
				{
					mSlipping = false;
				}
			}

			// The box, with half extents 0.4 by 0.1 by 0.4, sweeps one unit down from one unit
			// above the feet; landing on an entity tagged ground gives GroundedGround, and
			// anything else gives GroundedOther.
			if (mBallisticStage == BallisticStage.Falling && Physics.BoxCast(transform.position + Vector3.up, new Vector3(0.4f, 0.1f, 0.4f), Vector3.down, out RaycastHit hitInfo, Quaternion.identity, 1.0f, m_landingMask, QueryTriggerInteraction.Ignore))
			{
				var entity = hitInfo.collider.GetComponentInParent<Entity>();
				mBallisticStage = BallisticStage.None;
				mBallisticSpeed = 0.0f;
				mJumpAccumulator = 0.0f;
				mColliderExt.SetGroundedState((entity != null && entity.HasTag("ground")) ? ColliderExt.GroundedStateType.GroundedGround : ColliderExt.GroundedStateType.GroundedOther);
				mJumpForce = Vector3.zero;
				mMoveDirection = Vector3.zero;
				mJumpMoveDirection = Vector3.zero;
				Entity.SetAnimationTrigger("land");
				Entity.FireEvent(new EntityEvent.Lands(Entity.Position, entity));

				if (entity != null)
				{
					entity.FireEvent(new EntityEvent.LandedOn(hitInfo.point, Entity));
				}
			}

			// A narrower box, with half extents 0.25, checks whether the slipping entity has come
			// to rest on ground; slipping ends on any hit.
			if (mSlipping && Physics.BoxCast(transform.position + Vector3.up, new Vector3(0.25f, 0.1f, 0.25f), Vector3.down, out hitInfo, Quaternion.identity, 1.0f, m_landingMask, QueryTriggerInteraction.Ignore))
			{
				var entity = hitInfo.collider.GetComponentInParent<Entity>();

				if (entity != null && entity.HasTag("ground"))
				{
					mColliderExt.SetGroundedState(ColliderExt.GroundedStateType.GroundedGround);
				}

				mSlipping = false;
			}

			if (mColliderExt.IsDynamic)
			{
				if (mBallisticSpeed > 0.0f)
				{
					// While launched, extra downward acceleration of ten times the launch speed is
					// added; speed 3 gives 30 units per second squared.
					mColliderExt.Rigidbody.AddForce(Vector3.down * mBallisticSpeed * 10.0f, ForceMode.Acceleration);
				}
				else if (mShoveDuration <= 0.0f)
				{
					// Net relative force is mJumpForce times mass times (2a - 1), where a is the
					// accumulator: upward while a is above 0.5 and downward below it, so a = 0.75
					// gives +0.5 and a = 0.25 gives -0.5.
					if (mJumpAccumulator > 0.0f)
					{
						mColliderExt.Rigidbody.AddRelativeForce(mJumpForce * mColliderExt.Mass * mJumpAccumulator);
						mColliderExt.Rigidbody.AddRelativeForce(-mJumpForce * mColliderExt.Mass * (1.0f - mJumpAccumulator));
						mJumpAccumulator -= Time.deltaTime;
					}

					mColliderExt.Rigidbody.AddForce(Physics.gravity * m_gravityMultiplier, ForceMode.Acceleration);

					Vector3 velocity = GetVelocity();

					// Kinematic bodies ignore forces, so the desired velocity moves the transform
					// directly.
					if (mColliderExt.Rigidbody.isKinematic)
					{
						if (velocity.sqrMagnitude > 0.0f)
						{
							transform.position += velocity * Time.fixedDeltaTime;
						}
					}
					else
					{
						// Only the difference from the current velocity is applied, reaching the
						// desired velocity in one step; without flying the vertical part is
						// dropped so that gravity keeps control of height.
						velocity = velocity - mColliderExt.Velocity;

						if (velocity.sqrMagnitude > 0.0f)
						{
							mColliderExt.Rigidbody.AddForce(!m_flying ?  velocity.Flatten(Axis.Y): velocity, ForceMode.VelocityChange);
						}
					}
				}
			}

			// Flying entities are kept at or above height zero.
			if (m_flying && transform.position.y < 0.0f)
			{
				transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
			}
		}

		/// <summary>
		/// Works out a direction of length up to 1 and scales it by the maximum speed, never
		/// negative, and the slow multiplier. In the air it blends the jump direction with half the
		/// current direction, capped at length 1.
		/// </summary>
		Vector3 GetVelocity()
		{
			Vector3 velocity = Vector3.zero;

			if (!mColliderExt.IsGrounded)
			{
				velocity = mJumpMoveDirection + mMoveDirection / 2.0f;

				if (velocity.magnitude > 1.0f)
				{
					velocity.Normalize();
				}
			}
			else if (IsMovementEnabled && (MoveType & MovementType.Move) != 0)
			{
				velocity = mMoveDirection;

				if (IsMovementDirectionLocked)
				{
					velocity = mLockedMoveDir;
				}
				else if (HasMoveTarget)
				{
					if (m_useNavMesh)
					{
						// The timer counts down only while a nav mesh target exists and the entity
						// is grounded with movement enabled.
						mRepathTimer -= Time.deltaTime;

						if (mRepathTimer <= 0.0f)
						{
							mRepathTimer = kRepathTime;

							mPath.ClearCorners();

							NavMesh.CalculatePath(transform.position, mMoveTarget.Value, new NavMeshQueryFilter
							{
								areaMask = -1,
								agentTypeID = Entity.AgentTypeID,
							}, mPath);

							// With no valid path, a waypoint to the nearest nav mesh point within
							// 5 units is queued so that the entity can get back onto the mesh.
							if (mPath.status == NavMeshPathStatus.PathInvalid)
							{
								if (NavMesh.SamplePosition(transform.position, out NavMeshHit hit, 5.0f, new NavMeshQueryFilter
								{
									areaMask = -1,
									agentTypeID = Entity.AgentTypeID,
								}))
								{
									if (hit.position != transform.position)
									{
										mMoves.Enqueue(new Move(Move.MoveType.Move, hit.position));
									}
								}
							}
							else if (mPath.corners.Length > 0)
							{
								// The new path length is summed from corner 1 onward and compared
								// with the length of the queued route measured from the current
								// position.
								float newCost = 0.0f;

								for (int i = 1; i < mPath.corners.Length - 1; i++)
								{
									newCost += Vector3.Distance(mPath.corners[i], mPath.corners[i+1]);
								}

								float currentCost = float.MaxValue;

								if (mMoves.Count > 0)
								{
									Move[] queuedMoves = mMoves.ToArray();
									currentCost += Vector3.Distance(transform.position, queuedMoves[0].Position);

									for (int i = 0; i < queuedMoves.Length-1; i++)
									{
										currentCost += Vector3.Distance(queuedMoves[i].Position, queuedMoves[i+1].Position);
									}
								}

								// The queue is replaced only when the new path is under 80 percent
								// of the current route's cost.
								if (newCost < currentCost * 0.8f)
								{
									mMoves.Clear();

									// Corner 0 is the start position and is skipped; corners keep
									// the entity's current height so that steering stays
									// horizontal.
									for (int i = 1; i < mPath.corners.Length; i++)
									{
										Vector3 corner = mPath.corners[i];
										mMoves.Enqueue(new Move(Move.MoveType.Move, new Vector3(corner.x, transform.position.y, corner.z)));
									}
								}

								// The exact move target is appended after the corners as the last
								// waypoint.
								mMoves.Enqueue(new Move(Move.MoveType.Move, mMoveTarget.Value));
							}
							else
							{
								// A path with no corners empties the queue, which the branch below
								// then treats as arrival.
								mMoves.Clear();
							}
						}

						if (mMoves.Count > 0)
						{
							Move move = mMoves.Peek();

							if (move.Type == Move.MoveType.Move)
							{
								// The waypoint is dequeued on arrival, but this step still steers
								// toward it.
								if (Vector3.Distance(move.Position, transform.position) < m_targetDistanceThreshold)
								{
									mMoves.Dequeue();
								}

								velocity = (move.Position - transform.position).normalized;
							}
							else if (move.Type == Move.MoveType.Launch)
							{
								mMoves.Dequeue();
								// Queued launch waypoints always use speed 3 at 84 degrees.
								Launch(move.Position, 3.0f, 84.0f);
								velocity = Vector3.zero;
							}
						}
						else
						{
							// An empty queue means the route is finished, so the target is cleared
							// and the next target repaths at once.
							velocity = Vector3.zero;
							mTargetReached = true;
							mMoveTarget = null;
							mRepathTimer = 0.0f;
						}
					}
					else
					{
						// Without the nav mesh the entity steers straight at the target and stops
						// inside the threshold distance.
						if (Vector3.Distance(mMoveTarget.Value, transform.position) < m_targetDistanceThreshold)
						{
							velocity = Vector3.zero;
							mTargetReached = true;
							mMoveTarget = null;
						}
						else
						{
							velocity = (mMoveTarget.Value - transform.position).normalized;
						}
					}

					// Facing follows the steering direction only when it is nonzero, so a stopped
					// entity keeps its last facing.
					if (m_faceTarget && mFacingExt != null && velocity.sqrMagnitude > 0.0f)
					{
						mFacingExt.LookTowards(velocity);
					}
				}
			}
			
			return velocity * Mathf.Max(0.0f, MaximumSpeed) * mMaximumSpeedMultiplier;
		}

		/// <summary>
		/// Aims along the launch angle and picks a speed from the projectile range formula. For a
		/// level target 4 units away at 45 degrees with speed 3, dir becomes (4, 4), distance 4 and
		/// sin(90°) is 1, so the velocity is √120 ≈ 10.95 along a 45 degree upward line. A zero
		/// tangent or sine is replaced by 1, and results below magnitude 1 fall back to 10 straight
		/// up.
		/// </summary>
		Vector3 GetBallisticVelocity(Vector3 target, float speed, float angle)
		{
			Vector3 dir = target - transform.position;

			float h = dir.y;
			dir = dir.Flatten(Axis.Y);

			float distance = dir.magnitude;
			float a = angle * Mathf.Deg2Rad;

			dir.y = distance * Mathf.Tan(a);
			// The horizontal distance is adjusted by the height difference divided by the tangent
			// of the angle.
			distance += h / (Mathf.Tan(a) == 0.0f ? 1.0f : Mathf.Tan(a));

			float yRatio = Mathf.Sin(2.0f * a);
			float velocity = Mathf.Sqrt(Mathf.Abs(distance) * speed * 10.0f / (yRatio == 0.0f ? 1.0f : yRatio));

			Vector3 finalVelocity = velocity * dir.normalized;

			if (finalVelocity.magnitude >= 1.0f)
			{
				return finalVelocity;
			}
			else
			{
				return Vector3.up * 10.0f;
			}
		}

		/// <summary>
		/// While playing, draws the last calculated nav mesh path as green lines between its
		/// corners.
		/// </summary>
		void OnDrawGizmos()
		{
			if (Application.isPlaying)
			{
				for (int i = 0; i < mPath.corners.Length - 1; i++)
				{
					Gizmos.color = Color.green;
					Gizmos.DrawLine(mPath.corners[i], mPath.corners[i+1]);
				}
			}
		}
	}
}
