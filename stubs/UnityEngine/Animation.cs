// Stand-in for Unity's legacy animation (Animation, AnimationState, TrackedReference and their enums): no clip is
// drawn, but each state keeps a clock. A state's time advances lazily, when read, by the game time that passed since
// it was last read, times its speed; a non-looping state stops when its time passes its length.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4,
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1,
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
	}

	public class TrackedReference
	{
		public static bool operator ==(TrackedReference x, TrackedReference y)
		{
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(TrackedReference x, TrackedReference y)
		{
			return !ReferenceEquals(x, y);
		}

		public static implicit operator bool(TrackedReference exists)
		{
			return !ReferenceEquals(exists, null);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		// No clip exists, so every state that a script names gets this length.
		internal const float DefaultClipLength = 1f;

		readonly List<AnimationState> states = new List<AnimationState>();

		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		// The state of the clip with that name, made on first use.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state = states.FirstOrDefault(s => s.name == name);
				if (state == null)
				{
					state = new AnimationState(this, name, DefaultClipLength);
					states.Add(state);
				}
				return state;
			}
		}

		public bool isPlaying
		{
			get { return states.Any(s => s.playing); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = states.FirstOrDefault(s => s.name == name);
			return state != null && state.playing;
		}

		// Plays the first clip, standing for the default clip.
		public bool Play()
		{
			if (states.Count == 0)
			{
				return false;
			}
			return Play(states[0].name, PlayMode.StopSameLayer);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		// A state that is already playing goes on; otherwise it starts from its beginning.
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			foreach (AnimationState other in states)
			{
				if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer))
				{
					other.Halt();
				}
			}
			state.Start();
			return true;
		}

		// No blending is drawn: a cross-fade starts the clip as Play does.
		public void CrossFade(string animation)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public void Stop()
		{
			foreach (AnimationState state in states)
			{
				state.Halt();
			}
		}

		public IEnumerator GetEnumerator()
		{
			return states.ToList().GetEnumerator();
		}
	}

	public sealed class AnimationState : TrackedReference
	{
		readonly Animation owner;
		readonly string m_name;
		readonly float m_length;
		float m_time;
		float m_speed = 1f;
		bool m_enabled;
		float lastRead;

		internal AnimationState(Animation owner, string name, float length)
		{
			this.owner = owner;
			m_name = name;
			m_length = length;
			lastRead = Time.time;
		}

		public string name
		{
			get { return m_name; }
		}

		public float length
		{
			get { return m_length; }
		}

		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public WrapMode wrapMode { get; set; }

		public float weight
		{
			get { return enabled ? 1f : 0f; }
		}

		public bool enabled
		{
			get
			{
				Advance();
				return m_enabled;
			}
			set
			{
				Advance();
				m_enabled = value;
			}
		}

		public float time
		{
			get
			{
				Advance();
				return m_time;
			}
			set
			{
				Advance();
				m_time = value;
			}
		}

		public float normalizedTime
		{
			get { return time / m_length; }
			set { time = value * m_length; }
		}

		public float speed
		{
			get { return m_speed; }
			set
			{
				Advance();
				m_speed = value;
			}
		}

		internal bool playing
		{
			get { return enabled && owner.enabled; }
		}

		internal void Start()
		{
			Advance();
			if (!m_enabled)
			{
				m_enabled = true;
				m_time = 0f;
			}
		}

		internal void Halt()
		{
			Advance();
			m_enabled = false;
			m_time = 0f;
		}

		// A state without a wrap mode of its own takes the Animation's; Default and Once end the clip.
		WrapMode EffectiveWrapMode
		{
			get { return wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode; }
		}

		void Advance()
		{
			float now = Time.time;
			float passed = now - lastRead;
			lastRead = now;
			if (!m_enabled || !owner.enabled || passed <= 0f)
			{
				return;
			}
			m_time += passed * m_speed;
			WrapMode mode = EffectiveWrapMode;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
			{
				return;
			}
			if (m_time >= m_length || m_time < 0f)
			{
				if (mode == WrapMode.ClampForever)
				{
					m_time = Mathf.Clamp(m_time, 0f, m_length);
				}
				else
				{
					m_enabled = false;
					m_time = 0f;
				}
			}
		}
	}
}
