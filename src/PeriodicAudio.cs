using UnityEngine;

/// <summary>
/// Replays the AudioSource on its object over and over, waiting a random time between
/// minInterval and maxInterval seconds after each play ends, from StartPlaying until StopPlaying.
/// </summary>
public class PeriodicAudio : MonoBehaviour
{
	public float minInterval = 5f;
	public float maxInterval = 15f;

	private bool playing;
	private float waitTimer;

	public void StartPlaying()
	{
		playing = true;
		audio.Play();
		waitTimer = Random.Range(minInterval, maxInterval);
	}

	public void StopPlaying()
	{
		playing = false;
		audio.Stop();
	}

	void Update()
	{
		if (!playing || audio.isPlaying)
		{
			return;
		}
		waitTimer -= Time.deltaTime;
		if (waitTimer <= 0f)
		{
			audio.Play();
			waitTimer = Random.Range(minInterval, maxInterval);
		}
	}
}
