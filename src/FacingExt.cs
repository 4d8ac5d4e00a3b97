/*
 * Rotates an Entity's facing transform and reduces its yaw to a facing direction for the animator
 * and for per-direction scale. LookAt, SetRotation and Rotate apply at once. LookTowards and
 * RotateTowards only store a target direction, which Process turns toward at
 * RotationDegreesPerSecond. Each change and each Process tick writes the north, south, east and
 * west animator bools. PostProcess scales the visual when any direction's scale is not one.
 * FacingLocked stops the immediate rotations and the turning in Process, though a target can still
 * be stored.
 */
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Defines how this Enity will be rotated
	/// </summary>
	public class FacingExt : Extension
	{
		#region Types

		public enum FacingModeType
		{
			Cardinal,
			NorthSouth,
			EastWest,
			Omni,
			None
		}

		#endregion
		#region Fields

		private static readonly string kNorth = "north";
		private static readonly string kSouth = "south";
		private static readonly string kEast = "east";
		private static readonly string kWest = "west";

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private bool m_hasDefaultFacing = true;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private Vector3 m_defaultFacing = Vector3.up * 180;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private bool m_facingLocked;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private float m_rotationDegreesPerSecond;

		[UnityEngine.SerializeField]
		private Transform m_facingTransform;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private FacingModeType m_facingMode;

		[UnityEngine.HeaderAttribute( "AutoScale" )]
		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private Vector3 m_north = Vector3.one;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private Vector3 m_south = Vector3.one;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private Vector3 m_east = Vector3.one;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private Vector3 m_west = Vector3.one;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private Vector3 m_spin;

		/// <summary>
		/// Null means no turn is pending; direct rotations clear it, but reaching it does not, so
		/// Process keeps steering toward it.
		/// </summary>
		[RestorableAttribute]
		private Vector3? mTargetDirection;

		private static readonly string[] kStates = new[] { kNorth, kSouth, kEast, kWest };

		#endregion
		#region Properties

		[BehaviorProperty]
		public bool FacingLocked
		{
			get { return m_facingLocked; }
			set { m_facingLocked = value; }
		}

		[ModifiableValue]
		[BehaviorProperty]
		public float RotationDegreesPerSecond
		{
			// The stored rate passed through the Entity's modifiers; an infinite result makes
			// Process snap straight to the target.
			get { return Entity.GetModifiedValue( typeof( FacingExt ), "RotationDegreesPerSecond", m_rotationDegreesPerSecond ); }
		}

		[BehaviorProperty]
		public FacingModeType FacingMode
		{
			get { return m_facingMode; }
			set { m_facingMode = value; }
		}

		[BehaviorProperty]
		public Vector3 Spin
		{
			get { return m_spin; }
			set { m_spin = value; }
		}

		[BehaviorProperty]
		public float RotationX
		{
			get { return transform.rotation.eulerAngles.x; }
		}

		[BehaviorProperty]
		public float RotationY
		{
			get { return transform.rotation.eulerAngles.y; }
		}

		[BehaviorProperty]
		public float RotationZ
		{
			get { return transform.rotation.eulerAngles.z; }
		}

		[BehaviorProperty]
		public float FacingAngle
		{
			get
			{
				// For Cardinal, sector edges belong to the lower sector. For example, 100 gives
				// 90, 135 gives 90, 320 gives 0 and 315 gives 270.
				var y = Mathf.Abs( m_facingTransform.localEulerAngles.y );
				switch ( m_facingMode )
				{
					case FacingModeType.Cardinal:
						return y > 45 && y <= 135 ? 90 : y > 135 && y <= 225 ? 180 : y > 225 && y <= 315 ? 270 : 0;

					case FacingModeType.EastWest:
						return y <= 180 ? 90 : 270;

					case FacingModeType.NorthSouth:
						return y > 90 && y <= 270 ? 180 : 0;

					case FacingModeType.Omni:
						return y;

					default:
						return 0;
				}
			}
		}

		[BehaviorProperty]
		public Vector3 Forward
		{
			get { return m_facingTransform.forward; }
		}

		[BehaviorProperty]
		public Vector3 Back
		{
			get { return -Forward; }
		}

		[BehaviorProperty]
		public bool FacingNorth
		{
			get
			{
				var y = Mathf.Abs( m_facingTransform.localEulerAngles.y );
				// North covers 0 to 90 and 270 upward, inclusive, so yaws of 90 and 270 report
				// north, while FacingAngle gives east and west there.
				return y <= 90 || y >= 270;
			}
		}

		[BehaviorProperty]
		public bool FacingEast
		{
			get
			{
				var y = Mathf.Abs( m_facingTransform.localEulerAngles.y );
				// East covers 0 to 180 inclusive, so 0 and 180 also report east.
				return y <= 180 && y >= 0;
			}
		}

		[BehaviorProperty]
		public bool FacingSouth
		{
			get { return !FacingNorth; }
		}

		[BehaviorProperty]
		public bool FacingWest
		{
			get { return !FacingEast; }
		}

		#endregion
		#region Methods

		public override void Setup()
		{
			if ( m_hasDefaultFacing )
			{
				SetRotation( m_defaultFacing );
			}
		}

		public void LookAt(Vector3 target)
		{
			if ( !FacingLocked )
			{
				m_facingTransform.LookAt( target );
				mTargetDirection = null;
				SetAnimationState();
			}
		}

		public void LookTowards(Vector3 direction)
		{
			mTargetDirection = direction;
		}

		public void SetRotation( Vector3 angles )
		{
			if ( !FacingLocked )
			{
				m_facingTransform.eulerAngles = angles;
				mTargetDirection = null;
				SetAnimationState();
			}
		}

		public void SetRotation( Quaternion rotation )
		{
			if ( !FacingLocked )
			{
				m_facingTransform.rotation = rotation;
				mTargetDirection = null;
				SetAnimationState();
			}
		}

		public void Rotate( Vector3 angles )
		{
			if ( !FacingLocked )
			{
				m_facingTransform.Rotate( angles, Space.World );
				mTargetDirection = null;
				SetAnimationState();
			}
		}

		public void RotateTowards( Vector3 angles )
		{
			// The target is the current forward turned by the given Euler angles; (0, 90, 0) on a
			// forward of +Z gives +X.
			mTargetDirection = Quaternion.Euler( angles ) * Forward;
		}

		public override void Process()
		{
			if ( !FacingLocked )
			{
				// Spin turns the Entity's own transform, not the facing transform, by m_spin
				// degrees per second on each axis.
				transform.Rotate(m_spin * Time.deltaTime);

				if ( mTargetDirection.HasValue )
				{
					// Each tick the forward turns by at most rate times deltaTime; for example,
					// 180 °/s at 0.02 s is 3.6°, converted to radians. A magnitude change of 0
					// keeps the unit length of Forward.
					Vector3 direction = float.IsInfinity(RotationDegreesPerSecond) ? mTargetDirection.Value : Vector3.RotateTowards( Forward, mTargetDirection.Value, RotationDegreesPerSecond * Time.deltaTime * Mathf.Deg2Rad, 0.0f );
					m_facingTransform.LookAt( m_facingTransform.position + direction, Vector3.up );
				}
			}

			// Runs even when locked, so the bools always follow the current yaw.
			SetAnimationState();
		}

		public override void PostProcess()
		{
			// Skipped when all four scales are one, leaving the visual's scale untouched.
			if ( m_north != Vector3.one || m_south != Vector3.one || m_east != Vector3.one || m_west != Vector3.one )
			{
				VisualExt visual = Entity.GetExtension<VisualExt>();
				if ( visual != null )
				{
					// In Omni mode FacingAngle is the raw yaw, so only exactly 90, 180 or 270
					// select a scale other than north.
					visual.Visual.transform.localScale = FacingAngle == 90 ? m_east : FacingAngle == 180 ? m_south : FacingAngle == 270 ? m_west : m_north;
				}
			}
		}

		private void SetAnimationState()
		{
			// Exactly one of the four bools ends up true.
			string facing = FacingAngle == 90 ? kEast : FacingAngle == 180 ? kSouth : FacingAngle == 270 ? kWest : kNorth;
			foreach ( string state in kStates )
			{
				Entity.SetAnimationState( state, state == facing );
			}
		}

		#endregion
	}
}
