using UnityEngine;

public class AudioFader : MonoBehaviour
{
	private AudioSource[] audioSources;

	private float[] fullVolumes;

	private bool fadingIn;

	private bool fadingOut;

	private float fadeDuration;

	public void Awake()
	{
		audioSources = GetComponentsInChildren<AudioSource>();
		fullVolumes = new float[audioSources.Length];
		for (int i = 0; i < audioSources.Length; i++)
		{
			fullVolumes[i] = audioSources[i].volume;
			audioSources[i].volume = 0f;
		}
	}

	public void Update()
	{
		bool fadeFinished = true;
		if (fadingIn)
		{
			for (int i = 0; i < audioSources.Length; i++)
			{
				// Each step adds fullVolume / fadeDuration per second: a full volume of 0.8 with a
				// 2 s fade rises by 0.4 per second and reaches 0.8 after 2 s.
				audioSources[i].volume = Mathf.Min(fullVolumes[i], audioSources[i].volume + fullVolumes[i] / fadeDuration * Time.deltaTime);
				fadeFinished = fadeFinished && audioSources[i].volume == fullVolumes[i];
			}
		}
		if (fadingOut)
		{
			for (int j = 0; j < audioSources.Length; j++)
			{
				audioSources[j].volume = Mathf.Max(0f, audioSources[j].volume - fullVolumes[j] / fadeDuration * Time.deltaTime);
				if (audioSources[j].volume == 0f)
				{
					PeriodicAudio component = audioSources[j].GetComponent<PeriodicAudio>();
					if (component != null)
					{
						// Sources driven by PeriodicAudio are stopped through that component
						// rather than directly.
						component.StopPlaying();
					}
					else
					{
						audioSources[j].Stop();
					}
				}
				fadeFinished = fadeFinished && audioSources[j].volume == 0f;
			}
		}
		if (fadeFinished)
		{
			fadingIn = false;
			fadingOut = false;
		}
	}

	public void FadeIn(float fadeDuration)
	{
		this.fadeDuration = fadeDuration;
		for (int i = 0; i < audioSources.Length; i++)
		{
			// One step is applied immediately, on top of whatever volume an interrupted FadeOut
			// left behind.
			audioSources[i].volume = Mathf.Min(fullVolumes[i], audioSources[i].volume + fullVolumes[i] / fadeDuration * Time.deltaTime);
			PeriodicAudio component = audioSources[i].GetComponent<PeriodicAudio>();
			if (component != null)
			{
				component.StartPlaying();
			}
			else
			{
				audioSources[i].Play();
			}
		}
		fadingIn = true;
		fadingOut = false;
	}

	public void FadeOut(float fadeDuration)
	{
		this.fadeDuration = fadeDuration;
		fadingOut = true;
		fadingIn = false;
	}
}
