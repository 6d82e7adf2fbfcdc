// Stand-in for UnityEngine.GUI: the immediate-mode controls record themselves on the frame's screen; a button reports
// a click, a text field takes text and a slider a value only when the start program's `click`, `type` and `slider`
// commands say so.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// One control drawn in an OnGUI pass: its kind, its text, a toggle's state, its entries (toolbars and grids) and
	// its window's title.
	internal sealed class GUIControl
	{
		public string kind;
		public string text;
		public string state;
		public string[] entries;
		public string window;
		public string name;
		public bool enabled;
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin defaultSkin = new GUISkin();
		static GUISkin s_skin;
		static string windowTitle;
		static string nextControlName;
		static string focusedControl;

		// The controls of the pass under way, and those of the last whole pass.
		internal static List<GUIControl> drawn = new List<GUIControl>();
		internal static List<GUIControl> lastDrawn = new List<GUIControl>();
		// The clicks of this frame (a text and which of the controls with that text, from 1), the text that a text field
		// takes (the first drawn, or the Nth), and the text after which the first slider drawn takes a value in this frame.
		internal static List<KeyValuePair<string, int>> pendingClicks = new List<KeyValuePair<string, int>>();
		internal static string pendingText;
		internal static int pendingTextField = 1;
		internal static string pendingSlider;
		internal static float pendingSliderValue;

		public static GUISkin skin
		{
			get { return s_skin == null ? defaultSkin : s_skin; }
			set { s_skin = value; }
		}

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }

		// No pointer hovers over a control, so there is never a tooltip to show.
		public static string tooltip
		{
			get { return ""; }
		}

		internal static void Reset()
		{
			defaultSkin = new GUISkin();
			s_skin = null;
			drawn = new List<GUIControl>();
			lastDrawn = new List<GUIControl>();
			pendingClicks.Clear();
			pendingText = null;
			pendingTextField = 1;
			pendingSlider = null;
			focusedControl = null;
			BeginPass();
		}

		internal static void BeginPass()
		{
			drawn = new List<GUIControl>();
			matrix = Matrix4x4.identity;
			color = Color.white;
			enabled = true;
			changed = false;
			depth = 0;
			windowTitle = null;
			nextControlName = null;
			GUILayout.ResetLayout();
		}

		internal static void EndPass()
		{
			lastDrawn = drawn;
		}

		internal static GUIControl Record(string kind, string text, params string[] entries)
		{
			GUIControl c = new GUIControl { kind = kind, text = text ?? "", entries = entries, window = windowTitle, name = nextControlName, enabled = enabled };
			nextControlName = null;
			drawn.Add(c);
			return c;
		}

		internal static string Shown(Texture image)
		{
			return image == null ? "" : image.name;
		}

		internal static bool IsClickable(GUIControl c)
		{
			return c.kind == "Button" || c.kind == "Toggle" || c.kind == "Toolbar" || c.kind == "SelectionGrid";
		}

		// Which of the clickable controls with this text (or entry) drawn so far in the pass this one is, from 1.
		static KeyValuePair<string, int> Ordinal(GUIControl c, string text)
		{
			return new KeyValuePair<string, int>(text, drawn.TakeWhile(d => d != c).Count(d => IsClickable(d) && (d.text == text || d.entries.Contains(text))) + 1);
		}

		// Whether a click of this pass names this control; each click is reported once.
		internal static bool Clicked(GUIControl c)
		{
			if (!c.enabled || !pendingClicks.Remove(Ordinal(c, c.text)))
			{
				return false;
			}
			changed = true;
			return true;
		}

		// The entry of a toolbar or grid that a click of this pass names, else the one selected.
		internal static int ClickedEntry(GUIControl c, int selected)
		{
			for (int i = 0; i < c.entries.Length && c.enabled; i++)
			{
				if (pendingClicks.Remove(Ordinal(c, c.entries[i])))
				{
					changed = true;
					return i;
				}
			}
			return selected;
		}

		// Whether the control at this place of a pass is the first slider drawn after a control with this text.
		internal static bool FollowsText(List<GUIControl> pass, int index, string text)
		{
			for (int i = index - 1; i >= 0 && !pass[i].kind.EndsWith("Slider"); i--)
			{
				if (pass[i].text == text)
				{
					return true;
				}
			}
			return false;
		}

		// A slider returns the value that a `slider` command gave it, once, kept between its ends; else its value.
		internal static float SliderInput(GUIControl c, float value, float start, float end)
		{
			if (pendingSlider == null || !c.enabled || !FollowsText(drawn, drawn.Count - 1, pendingSlider))
			{
				return value;
			}
			pendingSlider = null;
			changed = true;
			return Mathf.Clamp(pendingSliderValue, Mathf.Min(start, end), Mathf.Max(start, end));
		}

		// A text field returns the text that a `type` command gave it (the first field of the pass, or the Nth), once;
		// else what it holds. A named field that is not focused takes the focus in this pass and the text in the next, as
		// a click before typing gives it in Unity.
		internal static string TextInput(GUIControl c, string text, int maxLength)
		{
			if (pendingText == null || !c.enabled || drawn.Count(d => d.kind == "TextField" || d.kind == "TextArea") != pendingTextField)
			{
				return text;
			}
			if (c.name != null && focusedControl != c.name)
			{
				focusedControl = c.name;
				return text;
			}
			string typed = pendingText;
			pendingText = null;
			if (maxLength > 0 && typed.Length > maxLength)
			{
				typed = typed.Substring(0, maxLength);
			}
			changed = true;
			return typed;
		}

		public static void Box(Rect position, string text)
		{
			Record("Box", text);
		}

		public static void Box(Rect position, string text, GUIStyle style)
		{
			Record("Box", text);
		}

		public static void Label(Rect position, string text)
		{
			Record("Label", text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("Label", text);
		}

		public static void Label(Rect position, Texture image, GUIStyle style)
		{
			Record("Label", Shown(image));
		}

		public static bool Button(Rect position, string text)
		{
			return Clicked(Record("Button", text));
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Clicked(Record("Button", text));
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			return Clicked(Record("Button", Shown(image)));
		}

		public static string TextArea(Rect position, string text)
		{
			return TextInput(Record("TextArea", text), text, 0);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		// The window function runs at once, its controls recorded under the window's title.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			return Window(id, clientRect, func, text, null);
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			Record("Window", text);
			string outer = windowTitle;
			int groups = GUILayout.EnterWindow(clientRect);
			windowTitle = text;
			try
			{
				func(id);
			}
			finally
			{
				windowTitle = outer;
				GUILayout.LeaveWindow(groups);
			}
			return clientRect;
		}

		public static void DragWindow(Rect position)
		{
		}

		public static void FocusWindow(int windowID)
		{
		}

		public static void BringWindowToFront(int windowID)
		{
		}

		public static void SetNextControlName(string name)
		{
			nextControlName = name;
		}

		public static void FocusControl(string name)
		{
			focusedControl = name;
		}

		public static string GetNameOfFocusedControl()
		{
			return focusedControl ?? "";
		}
	}
}
