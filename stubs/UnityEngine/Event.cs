// Stand-in for UnityEngine.Event and EventType: the event of the current OnGUI pass, a repaint or a key that the
// start program pressed.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7,
		Layout = 8,
		Used = 12,
		mouseDown = 0,
		keyUp = 5,
	}

	public sealed class Event
	{
		static Event s_current = new Event(EventType.Repaint, KeyCode.None);

		internal Event(EventType type, KeyCode keyCode)
		{
			this.type = type;
			this.keyCode = keyCode;
		}

		public static Event current
		{
			get { return s_current; }
			internal set { s_current = value; }
		}

		public EventType type { get; set; }

		public KeyCode keyCode { get; set; }

		public void Use()
		{
			type = EventType.Used;
		}
	}
}
