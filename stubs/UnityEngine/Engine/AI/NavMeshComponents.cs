// Stand-in for UnityEngine.AI's NavMeshObstacle, NavMeshData and the NavMeshComponents (NavMeshSurface, NavMeshModifierVolume): settings are kept, building bakes nothing.
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public enum NavMeshObstacleShape
	{
		Capsule = 0,
		Box = 1
	}

	/// <summary>Baked navigation data; always empty here.</summary>
	public sealed class NavMeshData : Object
	{
		public NavMeshData() { name = ""; }
		public NavMeshData(int agentTypeID) : this() { }

		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
	}

	public sealed class NavMeshObstacle : Behaviour
	{
		[SerializeField] private NavMeshObstacleShape m_Shape = NavMeshObstacleShape.Box;
		[SerializeField] private Vector3 m_Extents = new Vector3(0.5f, 0.5f, 0.5f);
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private bool m_Carve;
		[SerializeField] private bool m_CarveOnlyStationary = true;
		[SerializeField] private float m_MoveThreshold = 0.1f;
		[SerializeField] private float m_TimeToStationary = 0.5f;

		public NavMeshObstacleShape shape { get { return m_Shape; } set { m_Shape = value; } }
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }

		/// <summary>For capsules: half the x size.</summary>
		public float radius
		{
			get { return m_Extents.x; }
			set { m_Extents = new Vector3(value, m_Extents.y, value); }
		}

		/// <summary>For capsules: the y size.</summary>
		public float height
		{
			get { return m_Extents.y * 2f; }
			set { m_Extents = new Vector3(m_Extents.x, value * 0.5f, m_Extents.z); }
		}

		public bool carving { get { return m_Carve; } set { m_Carve = value; } }
		public float carvingTimeToStationary { get { return m_TimeToStationary; } set { m_TimeToStationary = value; } }
		public Vector3 velocity { get; set; }
	}

	public enum CollectObjects
	{
		All = 0,
		Volume = 1,
		Children = 2
	}

	/// <summary>A navmesh built from the scene's geometry in Unity; here building bakes nothing.</summary>
	public class NavMeshSurface : MonoBehaviour
	{
		[SerializeField] private int m_AgentTypeID;
		[SerializeField] private CollectObjects m_CollectObjects = CollectObjects.All;
		[SerializeField] private Vector3 m_Size = new Vector3(10f, 10f, 10f);
		[SerializeField] private Vector3 m_Center = new Vector3(0f, 2f, 0f);
		[SerializeField] private LayerMask m_LayerMask = ~0;
		[SerializeField] private int m_DefaultArea;
		[SerializeField] private bool m_IgnoreNavMeshAgent = true;
		[SerializeField] private bool m_IgnoreNavMeshObstacle = true;
		[SerializeField] private NavMeshData m_NavMeshData;

		static readonly List<NavMeshSurface> sActiveSurfaces = new List<NavMeshSurface>();

		public int agentTypeID { get { return m_AgentTypeID; } set { m_AgentTypeID = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public LayerMask layerMask { get { return m_LayerMask; } set { m_LayerMask = value; } }
		public NavMeshData navMeshData { get { return m_NavMeshData; } set { m_NavMeshData = value; } }

		void OnEnable()
		{
			if (!sActiveSurfaces.Contains(this)) sActiveSurfaces.Add(this);
		}

		void OnDisable()
		{
			sActiveSurfaces.Remove(this);
		}

		/// <summary>Replaces the data with a new, empty bake.</summary>
		public void BuildNavMesh()
		{
			NavMeshData data = new NavMeshData(m_AgentTypeID);
			data.name = gameObject.name;
			data.position = transform.position;
			data.rotation = transform.rotation;
			m_NavMeshData = data;
		}

		/// <summary>Rebuilds the given data; finished at once, so the operation is already done.</summary>
		public AsyncOperation UpdateNavMesh(NavMeshData data)
		{
			if (data != null)
			{
				data.position = transform.position;
				data.rotation = transform.rotation;
			}
			return AsyncOperationDone();
		}

		static AsyncOperation AsyncOperationDone()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}
	}

	/// <summary>A box that changes the nav area of what it covers, for the listed agent types.</summary>
	public class NavMeshModifierVolume : MonoBehaviour
	{
		[SerializeField] private Vector3 m_Size = new Vector3(4f, 3f, 4f);
		[SerializeField] private Vector3 m_Center = new Vector3(0f, 1f, 0f);
		[SerializeField] private int m_Area;

		/// <summary>Agent type ids the volume applies to; a new volume holds -1, meaning every type.</summary>
		public List<int> AffectedAgents = new List<int> { -1 };

		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public int area { get { return m_Area; } set { m_Area = value; } }

	}
}
