// Stand-in for UnityEngine's MeshFilter: holds the mesh a MeshRenderer would draw.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		[SerializeField] private Mesh m_Mesh;
		bool mInstanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				mInstanced = false;
			}
		}

		/// <summary>This filter's own mesh: the shared mesh is copied on first use (or a new mesh made).</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
					mInstanced = true;
				}
				else if (!mInstanced)
				{
					Mesh copy = new Mesh(m_Mesh);
					copy.name = m_Mesh.name + " Instance";
					m_Mesh = copy;
					mInstanced = true;
				}
				return m_Mesh;
			}
			set { sharedMesh = value; }
		}
	}
}
