// Stand-in for Unity's legacy GUI elements (GUIElement, GUIText, GUITexture): they keep their text, texture and
// inset; their screen rect follows Unity's rule (position and scale in screen fractions, plus the pixel inset).
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
		internal virtual Rect Inset
		{
			get { return new Rect(0f, 0f, 0f, 0f); }
		}

		public Rect GetScreenRect()
		{
			Vector3 p = transform.position;
			Vector3 s = transform.localScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			Rect inset = Inset;
			return new Rect(p.x * Screen.width - w / 2f + inset.x, p.y * Screen.height - h / 2f + inset.y, w + inset.width, h + inset.height);
		}
	}

	public sealed class GUIText : GUIElement
	{
		public string text { get; set; }
		public Vector2 pixelOffset { get; set; }
		public int fontSize { get; set; }
	}

	public sealed class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }

		internal override Rect Inset
		{
			get { return pixelInset; }
		}
	}
}
