// Stand-in for UnityEngine's Rigidbody and Rigidbody2D: velocity, forces and settings kept as Unity applies them; plain physics: nothing simulates, so bodies neither move nor collide.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		[SerializeField] private float m_Mass = 1f;
		[SerializeField] private float m_Drag;
		[SerializeField] private float m_AngularDrag = 0.05f;
		[SerializeField] private bool m_UseGravity = true;
		[SerializeField] private bool m_IsKinematic;
		[SerializeField] private RigidbodyInterpolation m_Interpolate = RigidbodyInterpolation.None;
		[SerializeField] private CollisionDetectionMode m_CollisionDetection = CollisionDetectionMode.Discrete;
		[SerializeField] private RigidbodyConstraints m_Constraints = RigidbodyConstraints.None;
		Vector3 mVelocity;
		Vector3 mAngularVelocity;
		bool mSleeping;

		public Vector3 velocity
		{
			get { return mVelocity; }
			set { mVelocity = value; mSleeping = false; }
		}

		public Vector3 angularVelocity
		{
			get { return mAngularVelocity; }
			set { mAngularVelocity = value; mSleeping = false; }
		}

		public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(1e-7f, value); } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public RigidbodyInterpolation interpolation { get { return m_Interpolate; } set { m_Interpolate = value; } }
		public CollisionDetectionMode collisionDetectionMode { get { return m_CollisionDetection; } set { m_CollisionDetection = value; } }
		public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }

		/// <summary>
		/// Writes the transform at once here, while Unity's setter moves the body and updates the
		/// transform after the next physics step.
		/// </summary>
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>
		/// Sets the transform at once here, while Unity applies MoveRotation during the next
		/// physics step.
		/// </summary>
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; mSleeping = false; }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		/// <summary>Changes the velocity as the force mode says; a kinematic body ignores forces.</summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_IsKinematic) return;
			switch (mode)
			{
				// The velocity changes at once here, with one fixed step of the force, while Unity
				// gathers forces and applies them at the next physics step.
				case ForceMode.Force: mVelocity += force / m_Mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: mVelocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: mVelocity += force / m_Mass; break;
				case ForceMode.VelocityChange: mVelocity += force; break;
			}
			mSleeping = false;
		}

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

		/// <summary>A force given in the body's own axes.</summary>
		public void AddRelativeForce(Vector3 force) { AddForce(transform.rotation * force, ForceMode.Force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }

		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (m_IsKinematic) return;
			switch (mode)
			{
				// Torque is divided by mass here, while Unity divides it by the body's inertia
				// tensor.
				case ForceMode.Force: mAngularVelocity += torque / m_Mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: mAngularVelocity += torque * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: mAngularVelocity += torque / m_Mass; break;
				case ForceMode.VelocityChange: mAngularVelocity += torque; break;
			}
			mSleeping = false;
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
		}

		/// <summary>A push away from the blast point (lowered by upwardsModifier), falling off linearly to zero at the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 origin = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 delta = transform.position - origin;
			float distance = delta.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 dir = distance > 0f ? delta / distance : Vector3.up;
			AddForce(dir * explosionForce * falloff, mode);
		}

		public void Sleep()
		{
			mVelocity = Vector3.zero;
			mAngularVelocity = Vector3.zero;
			mSleeping = true;
		}

		public void WakeUp() { mSleeping = false; }
		public bool IsSleeping() { return mSleeping; }
	}

	public class Rigidbody2D : Component
	{
		[SerializeField] private float m_Mass = 1f;
		[SerializeField] private float m_GravityScale = 1f;
		[SerializeField] private bool m_IsKinematic;
		Vector2 mVelocity;
		bool mSleeping;

		public Vector2 velocity { get { return mVelocity; } set { mVelocity = value; mSleeping = false; } }
		public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(1e-7f, value); } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		/// <summary>Degrees about z.</summary>
		public float rotation { get { return transform.rotation.eulerAngles.z; } set { transform.rotation = Quaternion.Euler(0f, 0f, value); } }

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (m_IsKinematic) return;
			// The velocity changes at once here, while Unity applies a 2D force at the next
			// physics step.
			mVelocity += mode == ForceMode2D.Impulse ? force / m_Mass : force / m_Mass * Time.fixedDeltaTime;
			mSleeping = false;
		}

		public void AddRelativeForce(Vector2 relativeForce) { AddRelativeForce(relativeForce, ForceMode2D.Force); }

		public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode)
		{
			float angle = rotation * Mathf.Deg2Rad;
			float c = Mathf.Cos(angle), s = Mathf.Sin(angle);
			AddForce(new Vector2(relativeForce.x * c - relativeForce.y * s, relativeForce.x * s + relativeForce.y * c), mode);
		}

		public void Sleep()
		{
			mVelocity = Vector2.zero;
			mSleeping = true;
		}

		public void WakeUp() { mSleeping = false; }
		public bool IsSleeping() { return mSleeping; }
	}
}
