// Stand-in for UnityEngine.AudioSource: plays nothing, but keeps its settings and whether it is playing:
// from Play until Stop or Pause, or until a clip that does not loop has run its length in game time.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;
		float startTime;
		float pausedAt = -1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying
		{
			get
			{
				if (playing && (clip == null || (!loop && Time.time - startTime >= clip.length)))
				{
					playing = false;
				}
				return playing;
			}
		}

		// After Pause, Play goes on from where it stopped.
		public void Play()
		{
			float resumeAt = pausedAt >= 0f ? pausedAt : 0f;
			pausedAt = -1f;
			playing = clip != null;
			startTime = Time.time - resumeAt;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				pausedAt = Time.time - startTime;
				playing = false;
			}
		}

		public void Stop()
		{
			playing = false;
			pausedAt = -1f;
		}

		// A one-shot plays over whatever the source plays and leaves its state alone.
		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}
}
