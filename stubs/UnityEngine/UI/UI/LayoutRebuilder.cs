// Stand-in for UnityEngine.UI's LayoutRebuilder: layout rebuild requests; plain, layout groups do not arrange children, so there is nothing to rebuild.
namespace UnityEngine.UI
{
	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}

		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}
}
