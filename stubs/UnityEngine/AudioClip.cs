// Stand-in for UnityEngine.AudioClip: a placeholder sound with a length; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// No sound file exists, so a placeholder clip lasts this long.
		internal const float DefaultLength = 1f;

		float m_length = DefaultLength;

		public AudioClip()
		{
		}

		internal AudioClip(string name, float length)
		{
			this.name = name;
			m_length = length;
		}

		public float length
		{
			get { return m_length; }
		}
	}
}
