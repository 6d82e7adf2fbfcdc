/*
 * Drives a rotating wolf preview. On Awake it copies pelt packages and howl clips from the
 * prefab's WolfPelts and WolfWalker, finds child models matching the prefab's lqWolves bodies by
 * name, and shows the first. Pelt, colour and howl requests apply to every found model. Update
 * keeps turning the preview and plays Idle on any model whose animation has stopped.
 */
using UnityEngine;

public class WolfPreview : MonoBehaviour
{
    public WolfPelts wolfPeltsOnPrefab;
    public WolfWalker wolfWalkerOnPrefab;
    public float rotationSpeed;
    private WolfPelts pelts;
    private AudioClip[] howlSounds;
	private GameObject[] models;
	public void Awake()
	{
		pelts = GetComponentInChildren<WolfPelts>();
		pelts.packages = wolfPeltsOnPrefab.packages;
		howlSounds = wolfWalkerOnPrefab.howlSounds;
		GameObject[] bodies = wolfWalkerOnPrefab.lqWolves;
		models = new GameObject[bodies.Length];
		for (int i = 0; i < models.Length; i++)
		{
			Transform body = transform.Find(bodies[i].name);
			// A body with no matching child stays null, which keeps indices aligned with lqWolves.
			// Each method skips null entries.
			models[i] = body != null ? body.gameObject : null;
			if(models[i] == null) continue;
			models[i].animation.wrapMode = WrapMode.Loop;
			if(models[i].animation["Howl"] != null) models[i].animation["Howl"].speed = wolfWalkerOnPrefab.howlAnimationScale;		
		}
		PreviewBodyModel(0);
	}
	
	public void CheckBodyExtraOrder(BodyExtraEntry[] bodyExtras)
	{
	}
	
	public int GetNumberOfPeltPackages()
	{
		return pelts.packages.Length;
	}
	
	public WolfPeltPackage GetPeltPackage(int index)
	{
		return pelts.packages[index];
	}
	
	public Texture2D[] GetThumbs(int packageIndex)
	{
		return pelts.GetThumbs(packageIndex);
	}
	
	public void SetPeltTexture(int packageIndex, int peltIndexInPackage)
	{
		foreach (GameObject model in models)
		{
			if(model != null) pelts.SetPeltTexture(packageIndex, peltIndexInPackage, model.transform);
		}
	}
	
	public void SetPeltColor(Color peltColor)
	{
		foreach (GameObject model in models) 
		{
			if(model != null) pelts.SetPeltColor(peltColor, model.transform);
		}
	}
	
	public int GetNumberOfHowls()
	{
		return howlSounds.Length;
	}
	
	public void PreviewHowl(int howlIndex)
	{
		// Stopping first makes a repeated request restart both the sound and the animation from
		// the beginning.
		audio.Stop();
		audio.clip = howlSounds[howlIndex];
		audio.Play();
		foreach (GameObject model in models)
		{
			if(model == null) continue;
			model.animation.Stop();
			model.animation.Play("Howl");
		}
	}
	
	public void PreviewBodyModel(int index)
	{
		for (int i = 0; i < models.Length; i++)
		{
			if(models[i] == null) continue;
			// Unselected bodies are moved 100 units down rather than deactivated, so they stay
			// active and keep their place in models.
			models[i].transform.localPosition = new Vector3(0, i == index ? 0 : -100, 0);
		}
	}

	public void Update()
	{
		// Turns at rotationSpeed degrees per second about the local Y axis.
		transform.Rotate(0, rotationSpeed * Time.deltaTime, 0);
		foreach (GameObject model in models) 
		{
			if(model != null && !model.animation.isPlaying) model.animation.Play("Idle");
		}
	}
}
