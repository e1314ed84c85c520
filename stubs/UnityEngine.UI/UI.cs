// Stand-in for UnityEngine.UI (Unity 5.4 uGUI API): Graphic, Image, Text, ScrollRect. Plain: nothing is drawn or
// laid out; each keeps the values set. Like Unity's, their GameObject gets a RectTransform.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		internal override bool usesRectTransform { get { return true; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		[SerializeField] private float _fillAmount = 1f;

		public float fillAmount { get { return _fillAmount; } set { _fillAmount = System.Math.Clamp(value, 0f, 1f); } }
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class ScrollRect : MonoBehaviour
	{
		internal override bool usesRectTransform { get { return true; } }
	}
}
