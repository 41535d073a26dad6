// Stand-in for TextMeshPro's TextMeshProUGUI and for the HyphenationJpn text component: they hold
// their text; nothing is drawn.
namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text { get; set; } = "";
	}
}

public class HyphenationJpn : UnityEngine.MonoBehaviour
{
	public string Text { get; set; } = "";
}
