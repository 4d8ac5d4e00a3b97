// Stand-in for TextMesh Pro's TextMeshProUGUI: text on a UI canvas; plain, it draws nothing.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
