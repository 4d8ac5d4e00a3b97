// Stand-in for UnityEngine's CanvasRenderer: the colour and alpha a UI graphic is drawn with; plain, it draws nothing.
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		private Color mColor = Color.white;
		private bool mCull;
		private Material mMaterial;

		public bool cull
		{
			get { return mCull; }
			set { mCull = value; }
		}

		public int materialCount
		{
			get { return mMaterial != null ? 1 : 0; }
		}

		public Color GetColor()
		{
			return mColor;
		}

		public void SetColor(Color color)
		{
			mColor = color;
		}

		/// <summary>Drops the geometry; there is none to drop.</summary>
		public void Clear()
		{
		}
	}
}
