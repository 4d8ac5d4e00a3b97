// Stand-in for UnityEngine.EventSystems' RaycastResult: one hit of a UI raycast (the stand-in raycasters report none).
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		private GameObject m_GameObject;

		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector2 screenPosition;

		public GameObject gameObject
		{
			get { return m_GameObject; }
			set { m_GameObject = value; }
		}

		public bool isValid
		{
			get { return module != null && gameObject != null; }
		}

		public void Clear()
		{
			this = default(RaycastResult);
		}
	}
}
