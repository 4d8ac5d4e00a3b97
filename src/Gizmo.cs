using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Editor marker: draws a small sphere at the object's position in the scene view, e.g. for
	/// each vertex of a generated floor outline.
	/// </summary>
	public class Gizmo : MonoBehaviour
	{
		[SerializeField]
		private Color m_color = Color.yellow;

		[SerializeField]
		private float m_radius = 0.25f;

		private void OnDrawGizmos()
		{
			Gizmos.color = m_color;
			Gizmos.DrawSphere(transform.position, m_radius);
		}
	}
}
