// Stand-in for UnityEngine.Input, Touch and TouchPhase: keys, virtual buttons and axes come only from the start
// program's commands (Engine.HoldKey, Engine.HoldAxis); the mouse stays still and there is no touch screen or tilt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly Holds<KeyCode> keys = new Holds<KeyCode>();
		// Virtual buttons and axes, by name: a button held by HoldKey has the value 1.
		internal static readonly Holds<string> buttons = new Holds<string>();
		// Set by ResetInputAxes: nothing is pressed for the rest of the frame.
		static bool cleared;

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static Vector3 acceleration
		{
			get { return Vector3.zero; }
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static float GetAxis(string axisName)
		{
			return cleared ? 0f : buttons.Value(axisName);
		}

		public static float GetAxisRaw(string axisName)
		{
			return GetAxis(axisName);
		}

		public static bool GetButton(string buttonName)
		{
			return !cleared && buttons.Held(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return !cleared && buttons.Down(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return !cleared && buttons.Up(buttonName);
		}

		public static bool GetKey(KeyCode key)
		{
			return !cleared && keys.Held(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return !cleared && keys.Down(key);
		}

		public static bool GetKeyDown(string name)
		{
			return GetKeyDown(KeyFromName(name));
		}

		public static bool GetKeyUp(string name)
		{
			return !cleared && keys.Up(KeyFromName(name));
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !cleared && keys.Up(KeyCode.Mouse0 + button);
		}

		public static void ResetInputAxes()
		{
			cleared = true;
		}

		// The keys that went down in this frame.
		internal static IEnumerable<KeyCode> KeysDown()
		{
			return cleared ? Enumerable.Empty<KeyCode>() : keys.DownNow();
		}

		// The keys released in this frame, for the IMGUI stand-in's key events.
		internal static IEnumerable<KeyCode> KeysUp()
		{
			return cleared ? Enumerable.Empty<KeyCode>() : keys.UpNow();
		}

		// Unity's key names: "a", "5", "\\", "[0]" and "[.]" on the keypad, "left shift", "escape", ...
		static KeyCode KeyFromName(string name)
		{
			KeyCode key = KeyCode.None;
			if (name.Length == 1)
			{
				key = (KeyCode)char.ToLowerInvariant(name[0]);
			}
			else if (name.Length == 3 && name[0] == '[' && name[2] == ']')
			{
				char c = name[1];
				key = c >= '0' && c <= '9' ? KeyCode.Keypad0 + (c - '0') : c == '.' ? KeyCode.KeypadPeriod : c == '-' ? KeyCode.KeypadMinus : KeyCode.None;
			}
			else
			{
				string plain = name.Replace(" ", "");
				foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				{
					if (string.Equals(k.ToString(), plain, StringComparison.OrdinalIgnoreCase))
					{
						key = k;
					}
				}
			}
			if (key == KeyCode.None || !Enum.IsDefined(typeof(KeyCode), key))
			{
				throw new ArgumentException("Input Key named: " + name + " is unknown");
			}
			return key;
		}

		internal static void Reset()
		{
			keys.Clear();
			buttons.Clear();
			cleared = false;
		}

		internal static void StartFrame()
		{
			keys.Start(Time.frameCount);
			buttons.Start(Time.frameCount);
		}

		internal static void EndFrame()
		{
			cleared = false;
		}

		internal sealed class Hold
		{
			internal float value;
			internal int frames;
			internal int first;
			internal int last;
		}

		// Inputs held for a number of frames: down in the first, held in each, up in the frame after the last.
		internal sealed class Holds<T>
		{
			readonly Dictionary<T, Hold> held = new Dictionary<T, Hold>();
			readonly List<KeyValuePair<T, Hold>> queued = new List<KeyValuePair<T, Hold>>();

			internal void Queue(T name, float value, int frames)
			{
				if (frames > 0)
				{
					queued.Add(new KeyValuePair<T, Hold>(name, new Hold { value = value, frames = frames }));
				}
			}

			// Holds released before the last frame go; queued holds begin in this frame, and one that goes on from a
			// hold down in the last frame only lengthens it.
			internal void Start(int frame)
			{
				foreach (T name in held.Where(p => p.Value.last + 1 < frame).Select(p => p.Key).ToList())
				{
					held.Remove(name);
				}
				foreach (KeyValuePair<T, Hold> q in queued)
				{
					Hold h;
					int last = frame + q.Value.frames - 1;
					if (held.TryGetValue(q.Key, out h) && h.last >= frame - 1)
					{
						h.last = Math.Max(h.last, last);
						h.value = q.Value.value;
					}
					else
					{
						held[q.Key] = new Hold { value = q.Value.value, first = frame, last = last };
					}
				}
				queued.Clear();
			}

			internal void Clear()
			{
				held.Clear();
				queued.Clear();
			}

			Hold Find(T name)
			{
				Hold h;
				return name != null && held.TryGetValue(name, out h) && h.value != 0f ? h : null;
			}

			internal bool Held(T name)
			{
				Hold h = Find(name);
				return h != null && h.first <= Time.frameCount && Time.frameCount <= h.last;
			}

			internal bool Down(T name)
			{
				Hold h = Find(name);
				return h != null && h.first == Time.frameCount;
			}

			internal bool Up(T name)
			{
				Hold h = Find(name);
				return h != null && h.last + 1 == Time.frameCount;
			}

			internal float Value(T name)
			{
				return Held(name) ? held[name].value : 0f;
			}

			internal IEnumerable<T> DownNow()
			{
				return held.Where(p => p.Value.value != 0f && p.Value.first == Time.frameCount).Select(p => p.Key).ToList();
			}

			internal IEnumerable<T> UpNow()
			{
				return held.Where(p => p.Value.value != 0f && p.Value.last + 1 == Time.frameCount).Select(p => p.Key).ToList();
			}
		}
	}

	public struct Touch
	{
		int m_fingerId;
		Vector2 m_position;
		Vector2 m_deltaPosition;
		int m_tapCount;
		TouchPhase m_phase;

		public int fingerId
		{
			get { return m_fingerId; }
		}

		public Vector2 position
		{
			get { return m_position; }
		}

		public Vector2 deltaPosition
		{
			get { return m_deltaPosition; }
		}

		public int tapCount
		{
			get { return m_tapCount; }
		}

		public TouchPhase phase
		{
			get { return m_phase; }
		}
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public static partial class Engine
	{
		// Holds a key (a KeyCode name: "Escape", "Return", "A", "LeftShift") or else a virtual button ("Options",
		// "Bite") down for that many frames, from the next frame on.
		public static void HoldKey(string name, int frames)
		{
			if (Enum.IsDefined(typeof(KeyCode), name))
			{
				Input.keys.Queue((KeyCode)Enum.Parse(typeof(KeyCode), name), 1f, frames);
			}
			else
			{
				Input.buttons.Queue(name, 1f, frames);
			}
		}

		// Gives an axis ("Horizontal", "Vertical", ...) that value for that many frames, from the next frame on.
		public static void HoldAxis(string name, float value, int frames)
		{
			Input.buttons.Queue(name, value, frames);
		}

		static partial void ResetInput()
		{
			Input.Reset();
		}

		static partial void StartInputFrame()
		{
			Input.StartFrame();
		}

		static partial void EndInputFrame()
		{
			Input.EndFrame();
		}
	}
}
