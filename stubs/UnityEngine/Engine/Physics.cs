// Stand-in for UnityEngine's Physics: plain physics; queries hit nothing (false, 0, empty).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		static readonly HashSet<long> sIgnoredPairs = new HashSet<long>();
		static readonly bool[,] sIgnoredLayers = new bool[32, 32];

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return new RaycastHit[0];
		}

		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return 0;
		}

		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return 0;
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return new RaycastHit[0];
		}

		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return 0;
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return new Collider[0];
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return 0;
		}

		static long PairKey(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y)
			{
				long t = x;
				x = y;
				y = t;
			}
			return (x << 32) ^ (y & 0xFFFFFFFFL);
		}

		/// <summary>Recorded, so GetIgnoreCollision answers; nothing collides anyway.</summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null) return;
			long key = PairKey(collider1, collider2);
			if (ignore) sIgnoredPairs.Add(key);
			else sIgnoredPairs.Remove(key);
		}

		public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
		{
			if (collider1 == null || collider2 == null) return false;
			return sIgnoredPairs.Contains(PairKey(collider1, collider2));
		}

	}

	/// <summary>What a physics query reports about a hit.</summary>
	public struct RaycastHit
	{
		Vector3 mPoint;
		Vector3 mNormal;
		float mDistance;
		Collider mCollider;

		public Vector3 point { get { return mPoint; } set { mPoint = value; } }
		public Vector3 normal { get { return mNormal; } set { mNormal = value; } }
		public float distance { get { return mDistance; } set { mDistance = value; } }
		public Collider collider { get { return mCollider; } }
		public Transform transform { get { return mCollider != null ? mCollider.transform : null; } }
		public Rigidbody rigidbody { get { return mCollider != null ? mCollider.attachedRigidbody : null; } }
	}

	/// <summary>A contact between two colliders.</summary>
	public struct ContactPoint
	{
		Vector3 mPoint;
		Vector3 mNormal;
		Collider mThis;
		Collider mOther;
		float mSeparation;

		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
		{
			mPoint = point;
			mNormal = normal;
			mThis = thisCollider;
			mOther = otherCollider;
			mSeparation = separation;
		}

		public Vector3 point { get { return mPoint; } }
		public Vector3 normal { get { return mNormal; } }
		public Collider thisCollider { get { return mThis; } }
		public Collider otherCollider { get { return mOther; } }
		public float separation { get { return mSeparation; } }
	}

	/// <summary>What OnCollisionEnter/Stay/Exit receive: the other collider and the contacts.</summary>
	public class Collision
	{
		Collider mCollider;
		ContactPoint[] mContacts;
		Vector3 mRelativeVelocity;

		public Collision() : this(null, new ContactPoint[0], Vector3.zero) { }

		public Collision(Collider collider, ContactPoint[] contacts, Vector3 relativeVelocity)
		{
			mCollider = collider;
			mContacts = contacts ?? new ContactPoint[0];
			mRelativeVelocity = relativeVelocity;
		}

		public Collider collider { get { return mCollider; } }
		/// <summary>
		/// Returns the array held by this object, so a caller's changes show on later reads;
		/// Unity's contacts gives a new array on each read.
		/// </summary>
		public ContactPoint[] contacts { get { return mContacts; } }
		public Vector3 relativeVelocity { get { return mRelativeVelocity; } }
		public Rigidbody rigidbody { get { return mCollider != null ? mCollider.attachedRigidbody : null; } }
		public Transform transform { get { return mCollider != null ? mCollider.transform : null; } }
		public GameObject gameObject { get { return mCollider != null ? mCollider.gameObject : null; } }
	}
}
