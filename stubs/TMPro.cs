// Stand-in for TextMesh Pro (TMPro): the UI text component, holding its text; no drawing.
namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text = string.Empty;
	}
}
