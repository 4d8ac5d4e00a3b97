// Stand-in for UnityEngine.AI's NavMesh queries: plain navigation with nothing baked, so queries find no mesh (no sample, no hit, no path).
namespace UnityEngine.AI
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2
	}

	public struct NavMeshHit
	{
		Vector3 mPosition;
		Vector3 mNormal;
		float mDistance;
		int mMask;
		bool mHit;

		public Vector3 position { get { return mPosition; } set { mPosition = value; } }
		public Vector3 normal { get { return mNormal; } set { mNormal = value; } }
		public float distance { get { return mDistance; } set { mDistance = value; } }
		public int mask { get { return mMask; } set { mMask = value; } }
		public bool hit { get { return mHit; } set { mHit = value; } }
	}

	public struct NavMeshQueryFilter
	{
		public int areaMask { get; set; }
		public int agentTypeID { get; set; }
	}

	public struct NavMeshBuildSettings
	{
		public int agentTypeID { get; set; }
		public float agentRadius { get; set; }
		public float agentHeight { get; set; }
		public float agentSlope { get; set; }
		public float agentClimb { get; set; }
	}

	public struct NavMeshTriangulation
	{
		public Vector3[] vertices;
		public int[] indices;
		public int[] areas;
	}

	public sealed class NavMeshPath
	{
		Vector3[] mCorners = new Vector3[0];
		NavMeshPathStatus mStatus = NavMeshPathStatus.PathInvalid;

		public Vector3[] corners { get { return (Vector3[])mCorners.Clone(); } }
		public NavMeshPathStatus status { get { return mStatus; } }

		public void ClearCorners()
		{
			mCorners = new Vector3[0];
			mStatus = NavMeshPathStatus.PathInvalid;
		}

		internal void SetInvalid() { ClearCorners(); }
	}

	/// <summary>
	/// No navmesh is ever baked: SamplePosition finds nothing (false, hit at the query point),
	/// Raycast meets no edge (false, hit at the target), CalculatePath gives an invalid, empty
	/// path. The agent types and areas are the project's fixed tables.
	/// </summary>
	public static class NavMesh
	{
		public const int AllAreas = -1;

		// The project's agent types, in settings order: index 0 small ground, 1 large ground,
		// 2 air, 3 huge ground.
		static readonly string[] sAgentNames = { "GroundSmall", "GroundLarge", "Air", "GroundHuge" };
		static readonly int[] sAgentIds = { 0, -1372625422, 1479372276, -334000983 };
		static readonly float[] sAgentRadii = { 0.5f, 1f, 0.5f, 2f };
		static readonly float[] sAgentHeights = { 2f, 2f, 2f, 4f };

		// Unity's built-in areas, then one area per agent type named like it.
		static readonly string[] sAreaNames = { "Walkable", "Not Walkable", "Jump", "GroundSmall", "GroundLarge", "Air", "GroundHuge" };

		public static NavMeshBuildSettings GetSettingsByIndex(int index)
		{
			if (index < 0 || index >= sAgentIds.Length)
			{
				return new NavMeshBuildSettings { agentTypeID = -1 };
			}
			return new NavMeshBuildSettings { agentTypeID = sAgentIds[index], agentRadius = sAgentRadii[index], agentHeight = sAgentHeights[index], agentSlope = 45f, agentClimb = 0.75f };
		}

		public static NavMeshBuildSettings GetSettingsByID(int agentTypeID)
		{
			for (int i = 0; i < sAgentIds.Length; i++)
			{
				if (sAgentIds[i] == agentTypeID) return GetSettingsByIndex(i);
			}
			return new NavMeshBuildSettings { agentTypeID = -1 };
		}

		/// <summary>The agent type's name, or null for an unknown id.</summary>
		public static string GetSettingsNameFromID(int agentTypeID)
		{
			for (int i = 0; i < sAgentIds.Length; i++)
			{
				if (sAgentIds[i] == agentTypeID) return sAgentNames[i];
			}
			return null;
		}

		/// <summary>The area's index, or -1 for an unknown name.</summary>
		public static int GetAreaFromName(string areaName)
		{
			for (int i = 0; i < sAreaNames.Length; i++)
			{
				if (sAreaNames[i] == areaName) return i;
			}
			return -1;
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = Miss(sourcePosition);
			return false;
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, NavMeshQueryFilter filter)
		{
			hit = Miss(sourcePosition);
			return false;
		}

		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = Miss(targetPosition);
			return false;
		}

		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, NavMeshQueryFilter filter)
		{
			hit = Miss(targetPosition);
			return false;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			if (path != null) path.SetInvalid();
			return false;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, NavMeshQueryFilter filter, NavMeshPath path)
		{
			if (path != null) path.SetInvalid();
			return false;
		}

		public static NavMeshTriangulation CalculateTriangulation()
		{
			return new NavMeshTriangulation { vertices = new Vector3[0], indices = new int[0], areas = new int[0] };
		}

		static NavMeshHit Miss(Vector3 position)
		{
			return new NavMeshHit { position = position, normal = Vector3.zero, distance = Mathf.Infinity, mask = 0, hit = false };
		}
	}
}
