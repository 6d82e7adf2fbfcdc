// Stand-in for UnityEngine.GUILayout, GUILayoutOption and GUILayoutUtility: the controls record themselves as GUI's
// do; each one is placed after the one before it in its group, at its estimated size (there is no real layout).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal enum Kind
		{
			Width,
			Height,
			MaxHeight,
		}

		internal readonly Kind kind;
		internal readonly float value;

		internal GUILayoutOption(Kind kind, float value)
		{
			this.kind = kind;
			this.value = value;
		}
	}

	public static class GUILayoutUtility
	{
		internal static Rect lastRect;

		public static Rect GetLastRect()
		{
			return lastRect;
		}
	}

	public static class GUILayout
	{
		sealed class Group
		{
			public bool horizontal;
			public bool placed;
			public float x, y;
			public float cursorX, cursorY;
			public float width, height;
			public GUILayoutOption[] options;
		}

		static readonly List<Group> groups = new List<Group>();

		internal static void ResetLayout()
		{
			groups.Clear();
			Push(new Rect(0f, 0f, 0f, 0f), false, false, null);
			GUILayoutUtility.lastRect = new Rect(0f, 0f, 0f, 0f);
		}

		static Group Current
		{
			get { return groups[groups.Count - 1]; }
		}

		static void Push(Rect at, bool horizontal, bool placed, GUILayoutOption[] options)
		{
			groups.Add(new Group { horizontal = horizontal, placed = placed, x = at.x, y = at.y, cursorX = at.x, cursorY = at.y, width = at.width, height = at.height, options = options });
		}

		static void Pop()
		{
			if (groups.Count < 2)
			{
				return;
			}
			Group g = Current;
			groups.RemoveAt(groups.Count - 1);
			if (g.placed)
			{
				Place(Sized(new Vector2(g.width, g.height), g.options));
			}
		}

		internal static int EnterWindow(Rect clientRect)
		{
			int count = groups.Count;
			Push(new Rect(0f, 0f, clientRect.width, 0f), false, false, null);
			return count;
		}

		internal static void LeaveWindow(int count)
		{
			if (groups.Count > count)
			{
				groups.RemoveRange(count, groups.Count - count);
			}
		}

		static Vector2 Sized(Vector2 size, GUILayoutOption[] options)
		{
			foreach (GUILayoutOption o in options ?? new GUILayoutOption[0])
			{
				switch (o.kind)
				{
				case GUILayoutOption.Kind.Width:
					size.x = o.value;
					break;
				case GUILayoutOption.Kind.Height:
					size.y = o.value;
					break;
				case GUILayoutOption.Kind.MaxHeight:
					size.y = Math.Min(size.y, o.value);
					break;
				}
			}
			return size;
		}

		static void Place(Vector2 size)
		{
			Group g = Current;
			GUILayoutUtility.lastRect = new Rect(g.cursorX, g.cursorY, size.x, size.y);
			Advance(g, size.x, size.y);
		}

		static void Advance(Group g, float width, float height)
		{
			if (g.horizontal)
			{
				g.cursorX += width;
				g.width = Math.Max(g.width, g.cursorX - g.x);
				g.height = Math.Max(g.height, height);
			}
			else
			{
				g.cursorY += height;
				g.height = Math.Max(g.height, g.cursorY - g.y);
				g.width = Math.Max(g.width, width);
			}
		}

		static GUIControl Draw(string kind, string text, GUIStyle style, GUILayoutOption[] options, params string[] entries)
		{
			Place(Sized((style ?? GUI.skin.GetStyle(kind)).CalcSize(new GUIContent(text)), options));
			return GUI.Record(kind, text, entries);
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption(GUILayoutOption.Kind.Width, width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption(GUILayoutOption.Kind.Height, height);
		}

		public static GUILayoutOption MaxHeight(float maxHeight)
		{
			return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, maxHeight);
		}

		public static void Space(float pixels)
		{
			Group g = Current;
			Advance(g, g.horizontal ? pixels : 0f, g.horizontal ? 0f : pixels);
		}

		/// <summary>
		/// This stub inserts nothing, and the cursor does not move. In Unity a flexible space takes
		/// up the group's free room, which pushes the controls after it to the far side.
		/// </summary>
		public static void FlexibleSpace()
		{
		}

		public static void BeginArea(Rect screenRect)
		{
			Push(screenRect, false, false, null);
		}

		public static void BeginArea(Rect screenRect, string text, GUIStyle style)
		{
			BeginArea(screenRect, new GUIContent(text), style);
		}

		public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style)
		{
			if (content.Shown.Length > 0)
			{
				GUI.Record("Box", content.Shown);
			}
			Push(screenRect, false, false, null);
		}

		public static void EndArea()
		{
			if (groups.Count > 1)
			{
				groups.RemoveAt(groups.Count - 1);
			}
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			BeginGroup(true, options);
		}

		/// <summary>
		/// The style is ignored here. In Unity the group draws the style's background and uses its
		/// padding.
		/// </summary>
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
		{
			BeginGroup(true, options);
		}

		public static void EndHorizontal()
		{
			Pop();
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
			BeginGroup(false, options);
		}

		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
		{
			BeginGroup(false, options);
		}

		public static void EndVertical()
		{
			Pop();
		}

		static void BeginGroup(bool horizontal, GUILayoutOption[] options)
		{
			Push(new Rect(Current.cursorX, Current.cursorY, 0f, 0f), horizontal, true, options);
		}

		/// <summary>
		/// No scrolling happens here: the position comes back exactly as given, and the contents
		/// are placed as an ordinary vertical group without clipping. Unity returns the position as
		/// the user has dragged or scrolled it.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			BeginGroup(false, options);
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			Pop();
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			Draw("Label", text, null, options);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Draw("Label", text, style, options);
		}

		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
			Draw("Label", GUI.Shown(image), style, options);
		}

		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			Draw("Label", content.Shown, style, options);
		}

		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			Draw("Box", text, style, options);
		}

		public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
			Draw("Box", GUI.Shown(image), style, options);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUI.Clicked(Draw("Button", text, null, options));
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.Clicked(Draw("Button", text, style, options));
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			return Toggle(value, text, null, options);
		}

		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIControl c = Draw("Toggle", text, style, options);
			c.state = value ? "on" : "off";
			return GUI.Clicked(c) ? !value : value;
		}

		public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
			return Toggle(value, GUI.Shown(image), style, options);
		}

		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			return GUI.ClickedEntry(Draw("Toolbar", string.Join(" | ", texts), null, options, texts), selected);
		}

		/// <summary>
		/// The column count `xCount` and the style's look play no part here. The grid is sized as
		/// one line of joined texts, where Unity lays the buttons out in rows of `xCount`.
		/// </summary>
		public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.ClickedEntry(Draw("SelectionGrid", string.Join(" | ", texts), style, options, texts), selected);
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return TextField(text, 0, null, options);
		}

		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return TextField(text, 0, style, options);
		}

		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.TextInput(Draw("TextField", text, style, options), text, maxLength);
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return GUI.SliderInput(Draw("HorizontalSlider", value.ToString(CultureInfo.InvariantCulture), null, options), value, leftValue, rightValue);
		}

		/// <summary>
		/// Both styles are ignored here. Unity draws the slider and the thumb with them.
		/// </summary>
		public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options)
		{
			return HorizontalSlider(value, leftValue, rightValue, options);
		}

		public static float VerticalSlider(float value, float topValue, float bottomValue, params GUILayoutOption[] options)
		{
			return GUI.SliderInput(Draw("VerticalSlider", value.ToString(CultureInfo.InvariantCulture), null, options), value, topValue, bottomValue);
		}
	}
}
