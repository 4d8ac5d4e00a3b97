// Stand-in for UnityEngine's Collider family (Box, Sphere, Capsule, Mesh): shapes and their geometry; physics is plain, so nothing collides or is hit.
namespace UnityEngine
{
	/// <summary>
	/// Unity gives an empty box as bounds for a disabled collider; here enabled is only stored, and
	/// bounds and ClosestPoint still work out the shape.
	/// </summary>
	public class Collider : Component
	{
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private bool m_IsTrigger;
		[SerializeField] private float m_ContactOffset = 0.01f;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>The world-space box around the shape.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>The point of the shape nearest to position; a point inside gives itself.</summary>
		public virtual Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }

		/// <summary>Plain physics: a ray hits no collider.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		public override Bounds bounds
		{
			get
			{
				Vector3 half = m_Size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(m_Center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = m_Center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
					b.Encapsulate(transform.TransformPoint(corner));
				}
				return b;
			}
		}

		public override Vector3 ClosestPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			Vector3 half = m_Size * 0.5f;
			Vector3 lo = m_Center - half, hi = m_Center + half;
			Vector3 clamped = new Vector3(Mathf.Clamp(local.x, lo.x, hi.x), Mathf.Clamp(local.y, lo.y, hi.y), Mathf.Clamp(local.z, lo.z, hi.z));
			return transform.TransformPoint(clamped);
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z);
			}
		}

		public override Bounds bounds
		{
			get
			{
				float r = WorldRadius;
				return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, r, r) * 2f);
			}
		}

		public override Vector3 ClosestPoint(Vector3 position)
		{
			Vector3 c = transform.TransformPoint(m_Center);
			Vector3 d = position - c;
			float r = WorldRadius;
			return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private float m_Radius = 0.5f;
		[SerializeField] private float m_Height = 2f;
		[SerializeField] private int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		/// <summary>The axis the capsule runs along: 0 x, 1 y, 2 z.</summary>
		public int direction { get { return m_Direction; } set { m_Direction = value; } }

		void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			float axisScale, radiusScale;
			Vector3 axis;
			switch (m_Direction)
			{
				case 0: axis = Vector3.right; axisScale = Mathf.Abs(s.x); radiusScale = MaxAbs(s.y, s.z); break;
				case 2: axis = Vector3.forward; axisScale = Mathf.Abs(s.z); radiusScale = MaxAbs(s.x, s.y); break;
				default: axis = Vector3.up; axisScale = Mathf.Abs(s.y); radiusScale = MaxAbs(s.x, s.z); break;
			}
			r = m_Radius * radiusScale;
			Vector3 c = transform.TransformPoint(m_Center);
			Vector3 worldAxis = (transform.rotation * axis).normalized;
			float halfLine = Mathf.Max(0f, m_Height * axisScale * 0.5f - r);
			a = c - worldAxis * halfLine;
			b = c + worldAxis * halfLine;
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 a, b;
				float r;
				Segment(out a, out b, out r);
				Bounds box = new Bounds(a, new Vector3(r, r, r) * 2f);
				box.Encapsulate(new Bounds(b, new Vector3(r, r, r) * 2f));
				return box;
			}
		}

		public override Vector3 ClosestPoint(Vector3 position)
		{
			Vector3 a, b;
			float r;
			Segment(out a, out b, out r);
			Vector3 ab = b - a;
			float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, ab) / ab.sqrMagnitude) : 0f;
			Vector3 onLine = a + ab * t;
			Vector3 d = position - onLine;
			return d.sqrMagnitude <= r * r ? position : onLine + d.normalized * r;
		}
	}

	/// <summary>
	/// Only bounds uses the mesh. ClosestPoint falls back to the base, which clamps to this world
	/// box, while Unity measures against the convex mesh itself. m_Convex is stored and changes
	/// nothing here.
	/// </summary>
	public class MeshCollider : Collider
	{
		[SerializeField] private Mesh m_Mesh;
		[SerializeField] private bool m_Convex;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

		public override Bounds bounds
		{
			get
			{
				if (m_Mesh == null) return base.bounds;
				Bounds local = m_Mesh.bounds;
				Vector3 half = local.extents;
				Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
					b.Encapsulate(transform.TransformPoint(corner));
				}
				return b;
			}
		}
	}
}
