// Stand-in for Unity's IMGUI styles: GUIStyle, GUIStyleState, RectOffset, GUIContent and GUISkin. Nothing is drawn;
// sizes are plain estimates from the text's length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int bottom { get; set; }

		internal RectOffset Copy()
		{
			return new RectOffset { left = left, right = right, bottom = bottom };
		}
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }

		internal GUIStyleState Copy()
		{
			return new GUIStyleState { background = background };
		}
	}

	public class GUIContent
	{
		public string text { get; set; }
		public string tooltip { get; set; }

		public GUIContent()
		{
			text = "";
			tooltip = "";
		}

		public GUIContent(string text) : this(text, "")
		{
		}

		public GUIContent(string text, string tooltip)
		{
			this.text = text ?? "";
			this.tooltip = tooltip ?? "";
		}

		public static GUIContent none
		{
			get { return new GUIContent(); }
		}

		// What the recorded screen shows for this content: its text, else its tooltip.
		internal string Shown
		{
			get { return text.Length > 0 ? text : tooltip; }
		}
	}

	public class GUIStyle
	{
		// The estimate of one character's width and one line's height, in GUI pixels.
		internal const float CharWidth = 7f;
		internal const float LineHeight = 16f;

		public string name { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public GUIStyleState normal { get; set; }
		public GUIStyleState active { get; set; }
		public RectOffset margin { get; set; }
		public RectOffset padding { get; set; }

		public GUIStyle()
		{
			name = "";
			normal = new GUIStyleState();
			active = new GUIStyleState();
			margin = new RectOffset();
			padding = new RectOffset();
		}

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			normal = other.normal.Copy();
			active = other.active.Copy();
			margin = other.margin.Copy();
			padding = other.padding.Copy();
		}

		// A style named in a call is looked up in the current skin.
		public static implicit operator GUIStyle(string styleName)
		{
			return GUI.skin.GetStyle(styleName);
		}

		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content == null ? "" : content.text).Split('\n');
			float longest = 0f;
			foreach (string line in lines)
			{
				longest = Math.Max(longest, line.Length);
			}
			float width = fixedWidth > 0f ? fixedWidth : longest * CharWidth + padding.left + padding.right;
			float height = fixedHeight > 0f ? fixedHeight : lines.Length * LineHeight + padding.bottom;
			return new Vector2(width, height);
		}

		public float CalcHeight(GUIContent content, float width)
		{
			float room = Math.Max(CharWidth, width - padding.left - padding.right);
			int count = 0;
			foreach (string line in (content == null ? "" : content.text).Split('\n'))
			{
				count += Math.Max(1, (int)Math.Ceiling(line.Length * CharWidth / room));
			}
			return count * LineHeight + padding.bottom;
		}
	}

	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		public GUIStyle button
		{
			get { return GetStyle("button"); }
		}

		public GUIStyle label
		{
			get { return GetStyle("label"); }
		}

		// The skin's style of that name; one that the skin lacks is made then and kept.
		public GUIStyle GetStyle(string styleName)
		{
			styleName = styleName ?? "";
			GUIStyle style;
			if (!styles.TryGetValue(styleName, out style))
			{
				style = new GUIStyle { name = styleName };
				styles[styleName] = style;
			}
			return style;
		}
	}
}
