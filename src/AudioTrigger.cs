using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(AudioSource))]
public class AudioTrigger : MonoBehaviour
{
	public float minTimeBetweenSounds = 70f;

	private float timer;

	public void Update()
	{
		// The timer starts at zero, so the first entry always plays.
		timer -= Time.deltaTime;
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.transform == NetworkController.GetLocalPlayer().transform && timer <= 0f)
		{
			base.audio.Play();
			timer = minTimeBetweenSounds;
		}
	}
}
