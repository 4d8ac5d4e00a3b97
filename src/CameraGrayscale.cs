using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Post effect on the camera that turns the picture grey (at game over) and adds bloom. Each
	/// part is switched on its own; the component runs only while at least one part is on. The
	/// picture itself is drawn by the camera's image effect.
	/// </summary>
	public class CameraGrayscale : MonoBehaviour
	{
		private bool mGrayscale;
		private bool mBloom;

		public void SetGrayscale(bool grayscale)
		{
			mGrayscale = grayscale;
			Refresh();
		}

		public void Bloom(bool bloom)
		{
			mBloom = bloom;
			Refresh();
		}

		private void Refresh()
		{
			enabled = mGrayscale || mBloom;
		}
	}
}
