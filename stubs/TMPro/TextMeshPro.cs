// Stand-in for TextMesh Pro's TextMeshPro: text in the world; plain, it draws nothing.
namespace TMPro
{
	public class TextMeshPro : TMP_Text
	{
	}
}
