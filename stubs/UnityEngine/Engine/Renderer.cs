// Stand-in for UnityEngine's Renderer: materials, sorting and the enabled flag of a drawable; it draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] private bool m_Enabled = true;
		[SerializeField] private Material[] m_Materials = new Material[0];
		[SerializeField] private int m_SortingLayerID;
		[SerializeField] private int m_SortingOrder;
		bool[] mInstanced = new bool[0];

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>The world box of what would be drawn: a point at the object's position here.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
				SyncInstanced();
				mInstanced[0] = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				mInstanced = new bool[m_Materials.Length];
			}
		}

		/// <summary>
		/// This renderer's own first material: the shared one is copied on first use and the copy
		/// becomes the shared material. A renderer with no material gets a default one.
		/// </summary>
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0 || m_Materials[0] == null)
				{
					if (m_Materials.Length == 0) m_Materials = new Material[1];
					m_Materials[0] = DefaultMaterial();
					SyncInstanced();
				}
				return Instance(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < result.Length; i++) result[i] = m_Materials[i] == null ? null : Instance(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int index)
		{
			SyncInstanced();
			if (!mInstanced[index])
			{
				Material copy = new Material(m_Materials[index]);
				copy.name = m_Materials[index].name + " (Instance)";
				m_Materials[index] = copy;
				mInstanced[index] = true;
			}
			return m_Materials[index];
		}

		void SyncInstanced()
		{
			if (mInstanced.Length != m_Materials.Length) System.Array.Resize(ref mInstanced, m_Materials.Length);
		}

		/// <summary>The material a renderer of this kind starts with when none is set.</summary>
		internal virtual Material DefaultMaterial()
		{
			Material m = new Material(Shader.Find("Standard"));
			m.name = "Default-Material";
			return m;
		}

		public int sortingLayerID
		{
			get { return m_SortingLayerID; }
			set { m_SortingLayerID = SortingLayerTable.IsValid(value) ? value : 0; }
		}

		public string sortingLayerName
		{
			get { return SortingLayerTable.IDToName(m_SortingLayerID); }
			set { m_SortingLayerID = SortingLayerTable.NameToID(value); }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}
	}
}
