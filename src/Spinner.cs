using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Turns its transform every frame by Rotation, in degrees per second about each local axis.
	/// Callers tween Rotation to spin up and down smoothly; anything parented under the spinner
	/// turns with it.
	/// </summary>
	public class Spinner : MonoBehaviour
	{
		[SerializeField]
		private Vector3 m_rotation;

		public Vector3 Rotation
		{
			get { return m_rotation; }
			set { m_rotation = value; }
		}

		private void Update()
		{
			transform.Rotate(m_rotation * Time.deltaTime);
		}
	}
}
