/*
 * Rebuilds a visual heap by scattering copies of a nugget prefab over the container mesh, and
 * sizes the collider, container and texture tiling from m_scale.
 */
namespace Landetor
{
	using UnityEngine;

	public class PileExt : Extension
	{
		[Restorable]
		[SerializeField]
		private Transform m_collider = null;

		[Restorable]
		[SerializeField]
		private Transform m_container = null;

		[Restorable]
		[SerializeField]
		private GameObject m_nugget = null;

		[Restorable]
		[SerializeField]
		private float m_scale = 1.0f;

		[Restorable]
		[SerializeField]
		private int m_density = 100;

		public void Repile()
		{
			// At scale 3 the collider sits at (0, 2, 0.5) with scale (4, 2, 3).
			m_collider.localPosition = new Vector3(0.0f, 2.0f, m_scale / 6.0f);
			m_collider.localScale = new Vector3(m_scale + (m_scale / 3.0f), 2.0f, m_scale);

			m_container.ClearChildren();
			// Rotation is cleared before the nuggets are placed and tilted to 45 degrees
			// afterwards, so placements are computed unrotated.
			m_container.eulerAngles = Vector3.zero;
			m_container.localScale = Vector3.one * m_scale;

			Mesh mesh = m_container.GetComponent<MeshFilter>().mesh;
			// Nugget count is density times scale, so 100 at scale 1.5 gives 150. Each nugget's
			// local scale of 1 / scale cancels the container's scale.
			for (int i = 0; i < m_density * m_scale; ++i)
			{
				GameObject nugget = GameObject.Instantiate(m_nugget);
				nugget.transform.SetParent(m_container, false);

				Vector3 randomPoint = mesh.GetRandomPoint();
				randomPoint.Scale(m_container.localScale);
				nugget.transform.position = randomPoint + transform.position;

				nugget.transform.localScale = Vector3.one / m_scale;
			}

			m_container.eulerAngles = new Vector3(45.0f, 0.0f, 0.0f);
			m_container.GetComponent<MeshRenderer>().material.mainTextureScale = Vector2.one * ((m_scale - 1.0f) / 2.0f);
		}
	}
}
