// Stand-in for UnityEngine.UI's Graphic, Text and Image: the text, colour and sprite that the scripts set.
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		Color m_color = Color.white;

		public Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}
	}

	public class Text : Graphic
	{
		string m_text = "";

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}
}
