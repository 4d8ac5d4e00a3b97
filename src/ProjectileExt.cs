/*
 * Drives a projectile's rigidbody in one of several flight modes. Each launch method records the
 * mode, speed and target, and gives the body its initial rotation or push. FixedProcess then
 * steers the body every physics step by the recorded mode, while Return and Reflect switch a
 * projectile in flight to a new mode. Process destroys straight shots that leave the current room,
 * OnTriggers kills non-piercing shots on walls, and Shutdown clears velocity and re-enables
 * collisions with the firer and owner.
 */
namespace Landetor
{
	using UnityEngine;

	[RequireComponent(typeof(ColliderExt))]
	public class ProjectileExt : Extension
	{
		/// <summary>
		/// Used as the gravity multiplier for lobs, in the matching ballistic speed formula, and as
		/// the divisor of a boomerang's range.
		/// </summary>
		private const float kProjectileTimeout = 10.0f;

		public enum ProjectileType
		{
			Fire,
			Lob,
			Boomerang,
			Seek,
			ExplosiveSeek,
			ExplosiveFire,
			FlattenedSeek,
		}

		[SerializeField]
		private float m_trackingSpeed = 10f;

		[SerializeField]
		private bool m_piercesWalls = false;

		[SerializeField]
		private Vector2 m_explosiveForce;

		[SerializeField]
		private AnimationCurve m_boomerangReturnCurve = null;

		[Restorable]
		[SerializeField]
		private bool m_autoReturn = false;

		[Restorable]
		private float mTimer = 0.0f;

		[Restorable]
		private ProjectileType mType = ProjectileType.Fire;

		[Restorable]
		private Entity mFirer = null;

		[Restorable]
		private Entity mSeekTarget = null;

		[Restorable]
		private Vector3 mSeekPosition;

		[Restorable]
		private float mSpeed = 0.0f;

		[Restorable]
		private bool mReturning = false;

		[Restorable]
		private float mSize;

		[Restorable]
		private float mRange = 0.0f;

		[Restorable]
		private int mGeneration = 0;

		private ColliderExt mColliderExt = null;
		private VisualExt mVisualExt = null;

		public bool PiercesWalls
		{
			get { return m_piercesWalls; }
		}

		[BehaviorProperty]
		public ProjectileType Type
		{
			get { return mType; }
			set { mType = value; }
		}

		[BehaviorProperty]
		public Entity Firer
		{
			get { return mFirer; }
			set { mFirer = value; }
		}

		[BehaviorProperty]
		public Entity SeekTarget
		{
			get { return mSeekTarget; }
			set { mSeekTarget = value; }
		}

		[BehaviorProperty]
		[ModifiableValue]
		public float Speed
		{
			// The base speed is passed through the entity's modifiers under the key "speed".
			// FixedProcess reads this value each step, so modifier changes take effect mid-flight.
			get { return Entity.GetModifiedValue(typeof(ProjectileExt), "speed", mSpeed); }
		}

		[BehaviorProperty]
		public bool Returning
		{
			get { return mReturning; }
			set { mReturning = value; }
		}

		[BehaviorProperty]
		public float Size
		{
			get { return mSize; }
			// Pushes the size to the collider and, if present, the visual, so it needs Initialize
			// to have run first.
			set
			{ 
				mSize = value;
				mColliderExt.Size = mSize;
				if (mVisualExt != null)
				{
					mVisualExt.Size = mSize;
				}
			}
		}

		[BehaviorProperty]
		public int Generation
		{
			get { return mGeneration; }
			set { mGeneration = value; }
		}

		public override void Initialize()
		{
			mColliderExt = Entity.GetExtension<ColliderExt>();
			mVisualExt = Entity.GetExtension<VisualExt>();

			Entity.RegisterEvent(EntityEvent.EventType.Triggers, OnTriggers);
		}

		public override void Process()
		{
			if (mType == ProjectileType.Fire ||
				mType == ProjectileType.ExplosiveFire)
			{
				Room room = Game.Instance.Simulation.Zone.CurrentRoom;
				// The bounds assume a room centered at the origin. A room of size (20, 12)
				// destroys the shot once |x| > 10 or |z| > 6.
				if (Mathf.Abs(Entity.Position.x) > Mathf.Abs(room.Size.x / 2.0f) ||
					Mathf.Abs(Entity.Position.z) > Mathf.Abs(room.Size.y / 2.0f))
				{
					Game.Instance.Simulation.DestroyEntity(Entity);
				}
			}
		}

		public override void Shutdown()
		{
			mColliderExt.Rigidbody.velocity = Vector3.zero;

			if (Firer != null)
			{
				ColliderExt.IgnoreCollision(Firer, Entity, false);
			}

			if (Owner != null)
			{
				ColliderExt.IgnoreCollision(Owner, Entity, false);
			}
		}

		public void SetDirection(Vector3 direction)
		{
			// A zero vector has no look rotation, so the rotation is left unchanged.
			if (direction != Vector3.zero)
			{
				mColliderExt.Rigidbody.rotation = Quaternion.LookRotation(direction);
			}
		}

		public void Lob(Vector3 target, float speed, float angle)
		{
			// When the target is within one unit, its world coordinates are doubled before the arc
			// is computed.
			if (Vector3.Distance(transform.position, target) < 1.0f)
			{
				target *= 2.0f;
			}

			mType = ProjectileType.Lob;
			mSpeed = speed;

			Vector3 force = GetBallisticVelocity(target, speed, angle);
			mColliderExt.Rigidbody.AddForce(force, ForceMode.VelocityChange);
		}

		public void Fire(Vector3 target, float speed)
		{
			mType = ProjectileType.Fire;
			mSpeed = speed;

			Vector3 diff = target - transform.position;
			if (diff != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(diff);
			}
			mColliderExt.Rigidbody.MoveRotation(transform.rotation);
			// This gives only the first push; FixedProcess then pins velocity to forward times
			// Speed each step.
			mColliderExt.Rigidbody.AddForce(diff.normalized * speed, ForceMode.VelocityChange);
		}

		public void Boomerang(Vector3 target, float speed, float range)
		{
			mType = ProjectileType.Boomerang;
			mSpeed = speed;
			mRange = range;

			// The target is levelled to the projectile's height so the boomerang flies flat. The
			// push is an Impulse, so it divides by mass, unlike Fire.
			target.y = transform.position.y;
			Vector3 diff = target - transform.position;
			if (diff != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(diff);
			}
			mColliderExt.Rigidbody.MoveRotation(transform.rotation);
			mColliderExt.Rigidbody.AddForce(diff.normalized * Speed, ForceMode.Impulse);

			mTimer = 0.0f;
			mReturning = false;
		}

		public void Seek(Entity target, float speed)
		{
			mType = ProjectileType.Seek;
			mSeekTarget = target;
			mSpeed = speed;

			Vector3 diff = target.Position - transform.position;
			if (diff != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(diff);
			}
			mColliderExt.Rigidbody.MoveRotation(transform.rotation);
			mColliderExt.Rigidbody.velocity = Vector3.zero;
		}

		public void FlattenedSeek(Entity target, float speed)
		{
			mType = ProjectileType.FlattenedSeek;
			mSeekTarget = target;
			mSpeed = speed;

			mColliderExt.Rigidbody.velocity = Vector3.zero;
		}

		public void ExplosiveSeek(Entity target, float speed)
		{
			mType = ProjectileType.ExplosiveSeek;
			mSeekTarget = target;
			mSpeed = speed;

			mColliderExt.Rigidbody.velocity = Vector3.zero;

			// The projectile bursts away from the target, rotated by a random yaw between -90 and
			// 90 degrees. Its strength is drawn from m_explosiveForce's x to y range, and
			// AddRelativeForce applies it in the body's local axes.
			Vector3 force = Quaternion.Euler(0.0f, Rand.Range(-90, 90), 0.0f) * (transform.position - mSeekTarget.Position);
			mColliderExt.Rigidbody.AddRelativeForce(force.normalized * Rand.Range(m_explosiveForce.x, m_explosiveForce.y), ForceMode.Impulse);
		}

		public void ExplosiveFire(Vector3 position, float speed)
		{
			mType = ProjectileType.ExplosiveFire;
			mSeekPosition = position;
			mSpeed = speed;

			mColliderExt.Rigidbody.velocity = Vector3.zero;

			Vector3 force = Quaternion.Euler(0.0f, Rand.Range(-90, 90), 0.0f) * (transform.position - mSeekPosition);
			mColliderExt.Rigidbody.AddRelativeForce(force.normalized * Rand.Range(m_explosiveForce.x, m_explosiveForce.y), ForceMode.Impulse);
		}

		public void Return()
		{
			mType = ProjectileType.Boomerang;
			mColliderExt.Rigidbody.velocity = Vector3.zero;
			mReturning = true;
			m_autoReturn = true;
			// Starting the timer at 0.2 makes the return curve begin partway along rather than at
			// zero.
			mTimer = 0.2f;
		}

		public void Reflect(Entity source)
		{
			// With a valid owner, the shot homes on the owner and collisions with the firer and
			// owner are turned back on. Otherwise it flies straight at the owner's position.
			if (Owner.IsValid)
			{
				Seek(Owner, Speed);
				ColliderExt.IgnoreCollision((Firer as Entity), Entity, false);
				ColliderExt.IgnoreCollision(Entity.Owner, Entity, false);
			}
			else
			{
				Fire(Owner.Position, Speed);
			}
		}

		public override void FixedProcess()
		{
			if (mType == ProjectileType.Lob)
			{
				// Lob gravity is Speed times 10 downward, for example 20 units/s² at Speed 2. This
				// is the same g that GetBallisticVelocity assumes.
				mColliderExt.Rigidbody.AddForce(Vector3.down * Speed * kProjectileTimeout, ForceMode.Acceleration);
			}

			if (mType == ProjectileType.Boomerang)
			{
				if (!mReturning)
				{
					// The outward leg ends once velocity points back toward the owner, meaning its
					// dot product with the owner-to-projectile vector is negative. Without
					// auto-return, the body is stopped at that point.
					if (Vector3.Dot(mColliderExt.Rigidbody.velocity, transform.position - Owner.Center) < 0.0f)
					{
						mReturning = true;
						if (!m_autoReturn)
						{
							mColliderExt.Rigidbody.velocity = Vector3.zero;
						}
					}
				}

				Vector3 difference = Owner.Center - transform.position;

				if (!mReturning)
				{
					float speed = Speed * 0.25f;
					// The pull toward the owner is (Speed / 4)² / (range / 10). Speed 20 and range
					// 10 give 5² / 1 = 25 units/s².
					mColliderExt.Rigidbody.AddForce(difference.normalized * (speed * speed / (mRange / kProjectileTimeout)), ForceMode.Acceleration);
				}
				else
				{
					if (m_autoReturn)
					{
						if (difference.sqrMagnitude > 0.0f)
						{
							transform.LookAt(Owner.Center);
						}

						mTimer += Time.deltaTime;
						// With auto-return, the body faces the owner and its speed follows the
						// return curve over elapsed time.
						mColliderExt.Rigidbody.velocity = transform.forward * Speed * m_boomerangReturnCurve.Evaluate(mTimer);
					}
				}
			}

			if (mType == ProjectileType.Seek)
			{
				// If the target is inactive or not filterable, the shot becomes a straight Fire at
				// the target's last position, which ends homing.
				if (mSeekTarget.gameObject.activeInHierarchy && mSeekTarget.Filterable)
				{
					Vector3 difference = mSeekTarget.Position - transform.position;
					mColliderExt.Rigidbody.velocity = difference.normalized * Speed;
				}
				else
				{
					Fire(mSeekTarget.Position, Speed);
				}
			}

			if (mType == ProjectileType.FlattenedSeek)
			{
				if (mSeekTarget.gameObject.activeInHierarchy && mSeekTarget.Filterable)
				{
					Vector3 difference = (mSeekTarget.Position.Flatten(Axis.Y) - transform.position).normalized;
					Quaternion rotation = Quaternion.LookRotation(difference);
					// Turns at most m_trackingSpeed degrees per step toward the target's flattened
					// position.
					mColliderExt.Rigidbody.MoveRotation(Quaternion.RotateTowards(mColliderExt.Rigidbody.rotation, rotation, m_trackingSpeed));
					mColliderExt.Rigidbody.velocity = transform.forward * Speed;
				}
				else
				{
					// This fallback keeps the current speed rather than using Speed.
					Fire(mSeekTarget.Position, mColliderExt.Velocity.magnitude);
				}
			}

			if (mType == ProjectileType.ExplosiveSeek)
			{
				if (mSeekTarget.gameObject.activeInHierarchy && mSeekTarget.Filterable)
				{
					Vector3 difference = (mSeekTarget.Position - transform.position).normalized;
					Quaternion rotation = Quaternion.LookRotation(difference);
					mColliderExt.Rigidbody.MoveRotation(Quaternion.RotateTowards(mColliderExt.Rigidbody.rotation, rotation, m_trackingSpeed));
					// Homing here adds force rather than setting velocity, so the opening burst
					// still carries through.
					mColliderExt.Rigidbody.AddRelativeForce(Vector3.forward * Speed, ForceMode.Force);
				}
				else
				{
					Fire(mSeekTarget.Position, mColliderExt.Velocity.magnitude);
				}
			}

			if (mType == ProjectileType.ExplosiveFire)
			{
				Vector3 difference = (mSeekPosition - transform.position).normalized;
				Quaternion rotation = Quaternion.LookRotation(difference);
				mColliderExt.Rigidbody.MoveRotation(Quaternion.RotateTowards(mColliderExt.Rigidbody.rotation, rotation, m_trackingSpeed));
				mColliderExt.Rigidbody.AddRelativeForce(Vector3.forward * Speed, ForceMode.Force);
			}

			if (mType == ProjectileType.Fire)
			{
				// Velocity is reset every step, so a collision bounce lasts no longer than one
				// step.
				mColliderExt.Rigidbody.velocity = transform.forward * Speed;
			}
		}

		private Vector3 GetBallisticVelocity(Vector3 target, float speed, float angle)
		{
			// Solves v = sqrt(R * g / sin 2θ) with g = speed * 10, after shifting the range by
			// height / tan θ. A level target 10 units away at 45° and speed 1 gives range 10, sin
			// 90° = 1 and v = sqrt(10 * 1 * 10) = 10, aimed half up and half forward.
			Vector3 toTarget = target - transform.position;

			float height = toTarget.y;
			toTarget.y = 0.0f;
			float range = toTarget.magnitude;

			angle = angle * Mathf.Deg2Rad;
			toTarget.y = range * Mathf.Tan(angle);

			float max = Mathf.Tan(angle);
			// The zero guards replace tan 0 and sin 0 with 1 so a flat angle does not divide by
			// zero. Abs keeps the square root real when the range goes negative.
			range += height / (max == 0.0f ? 1.0f : max);

			float top = Mathf.Sin(2.0f * angle);
			float maxSpeed = Mathf.Sqrt(Mathf.Abs(range) * speed * kProjectileTimeout / (top == 0.0f ? 1.0f : top));
			return maxSpeed * toTarget.normalized;
		}

		private void OnTriggers(Entity target, EntityEvent entityEvent)
		{
			EntityEvent.Triggers eventData = entityEvent as EntityEvent.Triggers;

			if (!m_piercesWalls)
			{
				// Any trigger tagged "wall" kills a non-piercing shot.
				if (eventData.Trigger.HasTag("wall"))
				{
					Entity.Alive = false;
				}
			}
		}
	}
}
