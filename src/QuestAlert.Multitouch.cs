using UnityEngine;

public partial class QuestAlert
{
	/// <summary>
	/// A dialog button that a click, its key (on release) or a tap found by UpdateMultitouchButton
	/// presses. While a finger holds it, it is drawn in downStyle. On repaint it records its rect in
	/// GUI space, where UpdateMultitouchButton tests the touches.
	/// </summary>
	private bool MultitouchButton(string text, string style, string downStyle, int width, int height, KeyCode key, bool isDown, ref Rect rect, bool tapped)
	{
		bool clicked = GUILayout.Button(text, isDown ? downStyle : style, GUILayout.Width(width), GUILayout.Height(height));
		if (Event.current.type == EventType.Repaint)
		{
			Rect last = GUILayoutUtility.GetLastRect();
			rect = new Rect(windowRect.x + last.x, windowRect.y + last.y, last.width, last.height);
		}
		bool keyReleased = Event.current.type == EventType.KeyUp && Event.current.keyCode == key;
		return clicked || keyReleased || tapped;
	}
}
