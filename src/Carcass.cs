using UnityEngine;
using System.Collections;

/// <summary>
/// The food left in a dead animal. It is either placed whole by the mission manager (a carcass
/// prefab, its food set by MissionFSM.PlaceCarcass) or switched on under a creature's body when
/// the creature is killed. Wolves, scavengers and ravens eat from it; once its food is gone it
/// leaves the registry, sinks into the ground over vanishDuration seconds and is destroyed with
/// the object it belongs to.
/// </summary>
public class Carcass : MonoBehaviour
{
	public float foodPoints = 100f;
	public float maxFoodPoints = 100f;
	/// <summary>
	/// Above zero, a carcass whose food is not set when it is placed starts with a random amount
	/// between this and maxFoodPoints.
	/// </summary>
	public float minRandomFoodPoints;
	public bool isHareCarcass;
	public bool isBullCarcass;
	public float vanishDuration = 5f;
	public float sinkDepth = 1f;
	/// <summary>
	/// Set once the food is gone; eaters and guards leave it from then on.
	/// </summary>
	[HideInInspector]
	public bool vanishing;

	private bool wasKilled;
	private bool counted;
	private bool fedOn;

	/// <summary>
	/// A carcass left by a kill (not one placed as a pickup); only these are saved with the game.
	/// </summary>
	public bool WasKilled
	{
		get { return wasKilled; }
		set { wasKilled = value; }
	}

	void Awake()
	{
		if (minRandomFoodPoints > 0f)
		{
			foodPoints = Random.Range(minRandomFoodPoints, maxFoodPoints);
		}
	}

	void OnEnable()
	{
		if (vanishing)
		{
			return;
		}
		DetectionRegistry.AddCarcass(this);

		// A carcass under a creature's body appears when the creature dies: a kill. Placed
		// carcasses are counted by PlaceCarcass itself.
		if (!counted && transform.root.GetComponent<Physiology>() != null)
		{
			counted = true;
			wasKilled = true;
			if (MissionFSM.main != null)
			{
				MissionFSM.main.OnCarcassOrScentPlumeAdded();
			}
			// The wolf that was targeting the creature now targets its carcass.
			if (WolfWalker.singleton != null && Cursor3D.hoverCreature != null && Cursor3D.hoverCreature.transform == transform.root)
			{
				WolfWalker.singleton.RefreshCarcassObject(gameObject);
			}
		}
	}

	void OnDisable()
	{
		DetectionRegistry.RemoveCarcass(this);
	}

	/// <summary>
	/// Takes up to amount of food; the last bite starts the carcass vanishing.
	/// </summary>
	public void Eat(float amount)
	{
		if (vanishing)
		{
			return;
		}
		foodPoints = Mathf.Max(0f, foodPoints - amount);
		if (foodPoints <= 0f)
		{
			StartCoroutine(Vanish());
		}
	}

	/// <summary>
	/// Sent by a wolf eating here; the first player wolf to feed counts a carcass fed.
	/// </summary>
	public void OnBitten(Transform biter)
	{
		if (!fedOn && biter.GetComponent<WolfFSM>() != null && MissionFSM.main != null)
		{
			fedOn = true;
			MissionFSM.main.RegisterEvent(MissionEvent.CarcassFed);
		}
	}

	IEnumerator Vanish()
	{
		vanishing = true;
		DetectionRegistry.RemoveCarcass(this);
		ActionZone zone = GetComponent<ActionZone>();
		if (zone != null)
		{
			zone.DisableActionZone();
		}
		if (MissionFSM.main != null)
		{
			MissionFSM.OnCarcassEaten();
		}

		Transform body = transform.root;
		float time = 0f;
		while (time < vanishDuration)
		{
			float step = Mathf.Min(Time.deltaTime, vanishDuration - time);
			body.position += Vector3.down * (sinkDepth * step / vanishDuration);
			time += step;
			yield return null;
		}
		Destroy(body.gameObject);
	}
}
