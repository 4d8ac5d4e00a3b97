// Stand-in for TextMesh Pro's asset classes (TMP_Asset, TMP_FontAsset): font data objects holding their default material.
namespace TMPro
{
	public abstract class TMP_Asset : UnityEngine.ScriptableObject
	{
		/// <summary>The material text drawn with this asset uses by default.</summary>
		public UnityEngine.Material material;
	}

	public class TMP_FontAsset : TMP_Asset
	{
	}
}
