using UnityEngine;

public class AirplaneFlyover : MonoBehaviour
{
	public GameObject planeObject;

	public float minTimeBetweenFlyovers;

	public float maxTimeBetweenFlyovers;

	public int[] prerequisiteBodyExtraIndices;

	private float flyoverTimer;

	private bool waitingForFlyover;

	public void Start()
	{
		planeObject.SetActive(false);
		flyoverTimer = UnityEngine.Random.Range(minTimeBetweenFlyovers, maxTimeBetweenFlyovers);
	}

	public void Update()
	{
		// The countdown only runs when the saved body extra index is listed, and it pauses while a
		// flyover plays.
		if (!waitingForFlyover && System.Array.IndexOf(prerequisiteBodyExtraIndices, LoadSaveGame.wolfDataFacade.bodyExtraIndex) != -1)
		{
			flyoverTimer -= Time.deltaTime;
			if (flyoverTimer <= 0f)
			{
				base.animation.Play();
				base.audio.loop = true;
				base.audio.Play();
				planeObject.SetActive(true);
				waitingForFlyover = true;
			}
		}
		// The flyover ends when the animation stops playing; then the plane hides and a fresh
		// random delay starts.
		if (waitingForFlyover && !base.animation.isPlaying)
		{
			planeObject.SetActive(false);
			base.audio.Stop();
			waitingForFlyover = false;
			flyoverTimer = UnityEngine.Random.Range(minTimeBetweenFlyovers, maxTimeBetweenFlyovers);
		}
	}
}
