// Stand-in for UnityEngine's MeshRenderer: draws a MeshFilter's mesh in Unity; here it draws nothing.
namespace UnityEngine
{
	public sealed class MeshRenderer : Renderer
	{
	}
}
