// Stand-in for UnityEngine.UI's Selectable, ColorBlock and Button: state that the scripts set, and the click event
// that the start program's `click` command invokes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
	}

	public class Selectable : Behaviour
	{
		bool m_interactable = true;

		public bool interactable
		{
			get { return m_interactable; }
			set { m_interactable = value; }
		}

		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white };
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_onClick; }
			set { m_onClick = value; }
		}
	}
}
