using UnityEngine;

public class AudioPlayChecker : MonoBehaviour
{
	public bool audioPlaying;

	public void Update()
	{
		// Mirrors the audio state into a public field each frame.
		audioPlaying = base.audio.isPlaying;
	}
}
