/*
 * Keeps, for one creature, distance-sorted lists of enemies, prey and carcasses within detection
 * range. UpdateDetectionsIfNeeded rebuilds them at random intervals and at most once per frame. It
 * reads candidates from DetectionRegistry and tests each against a detection distance chosen by
 * whether it was already detected. Hits are insertion-sorted into shared temporary lists, then
 * copied into the result lists. The getters trigger a rebuild when one is due and return the
 * nearest entry or the live lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreatureSenses : Photon.MonoBehaviour
{
	public float baseEnemyDetectionDistance;
	public float alertEnemyDetectionDistance;
	public float basePreyDetectionDistance;
	public float alertPreyDetectionDistance;
    public float baseCarcassDetectionDistance;
    public float alertCarcassDetectionDistance;

	public float stalkingModifier;
	public float stalkingSpeedLimit;
	public float enemyDownwindModifier;
	public float dawnModifier;
	public float dayModifier;
	public float duskModifier;
	public float nightModifier;

	public CreatureType[] enemyTypes;
	public CreatureType[] preyTypes;

	public float sensesUpdateMinInterval;
	public float sensesUpdateMaxInterval;

	/// <summary>
	/// Parallel lists: index i of a category's transforms, components and distances refers to the
	/// same detection, nearest first.
	/// </summary>
	private List<Transform> detectedEnemyTransforms;
	private List<Transform> detectedPreyTransforms;
    private List<Transform> detectedCarcassTransforms;
	private List<CreatureFSM> detectedEnemies;
	private List<CreatureFSM> detectedPreys;
    private List<Carcass> detectedCarcasses;
    private List<float> detectedEnemyDistances;
	private List<float> detectedPreyDistances;
	private List<float> detectedCarcassDistances;

	/// <summary>
	/// Scratch lists filled by ReadToTemp and drained by CopyTempTo; they hold data only during one
	/// rebuild.
	/// </summary>
	private List<Transform> tempTransforms;
	private List<float> tempDistances;

	private float updateTimer;
	/// <summary>
	/// Starting at -1 keeps the very first frame from being mistaken for an already updated one.
	/// </summary>
	private int lastUpdatedFrame = -1;

	public void Awake()
	{
		detectedEnemyTransforms = new List<Transform>();
		detectedPreyTransforms = new List<Transform>();
		detectedCarcassTransforms = new List<Transform>();

		detectedEnemies = new List<CreatureFSM>();
		detectedPreys = new List<CreatureFSM>();
        detectedCarcasses = new List<Carcass>();

        detectedEnemyDistances = new List<float>();
		detectedPreyDistances = new List<float>();
		detectedCarcassDistances = new List<float>();

		tempTransforms = new List<Transform>();
		tempDistances = new List<float>();
	}

	private void UpdateDetectionsIfNeeded()
	{
		updateTimer -= Time.deltaTime;
		// The timer is decremented on every call, and the frame check limits rebuilds to one per
		// frame.
		if (Time.frameCount == lastUpdatedFrame || updateTimer > 0f)
			return;

		updateTimer = Random.Range(sensesUpdateMinInterval, sensesUpdateMaxInterval);
		lastUpdatedFrame = Time.frameCount;

		///enemies
		foreach (CreatureType type in enemyTypes)
			ReadToTemp(DetectionRegistry.GetCreatureTransforms(type), detectedEnemyTransforms, baseEnemyDetectionDistance, alertEnemyDetectionDistance, true);
		// The loop above merged every listed enemy type into the temporary lists, so this copy
		// yields one list sorted across types; passing the current enemy list as previously
		// detected gives those targets the alert distance.
		CopyTempTo(detectedEnemyTransforms, detectedEnemyDistances);
		CopyCreatures(detectedEnemyTransforms, detectedEnemies);

		///prey
		foreach (CreatureType type in preyTypes)
			ReadToTemp(DetectionRegistry.GetCreatureTransforms(type), detectedPreyTransforms, basePreyDetectionDistance, alertPreyDetectionDistance, false);
		// Prey and carcasses pass false, so only enemies get the stalking, wind and time-of-day
		// adjustments.
		CopyTempTo(detectedPreyTransforms, detectedPreyDistances);
		CopyCreatures(detectedPreyTransforms, detectedPreys);

        ///carcasses
        ReadToTemp(DetectionRegistry.GetCarcassTransforms(), detectedCarcassTransforms, baseCarcassDetectionDistance, alertCarcassDetectionDistance, false);
		CopyTempTo(detectedCarcassTransforms, detectedCarcassDistances);
		CopyCarcasses(detectedCarcassTransforms, detectedCarcasses);
	}

	private void ReadToTemp(List<Transform> transformsToConsider, List<Transform> previouslyDetectedTransforms, float baseDetectionDistance, float alertDetectionDistance, bool applyModifiersOnUndetectedTransforms)
	{
		foreach (Transform transformToConsider in transformsToConsider)
		{
            if (transformToConsider == transform)
                continue;

			float distance = Vector3.Distance(transform.position, transformToConsider.position);

			float detectionDistance;
			// A target that was in range on the last pass is tested against
			// alertDetectionDistance, so it can stay detected at a different range from the one
			// where it was first noticed.
			if (previouslyDetectedTransforms.Contains(transformToConsider))
			{
				//alert
				detectionDistance = alertDetectionDistance;
			}
			else
			{
				//base
				detectionDistance = baseDetectionDistance;

				if (applyModifiersOnUndetectedTransforms)
				{
					if (transformToConsider.rigidbody != null)
					{
						// A candidate moving no faster than stalkingSpeedLimit gets
						// stalkingModifier added.
						if (transformToConsider.rigidbody.velocity.magnitude <= stalkingSpeedLimit)
							detectionDistance += stalkingModifier;
					}

					// Scaled by WindManager's downwind ratio for the offset from this creature to
					// the candidate.
					detectionDistance += WindManager.GetDownwindRatio(transformToConsider.position - transform.position) * enemyDownwindModifier;

					// Times of day not listed here add nothing.
					switch(TimeOfDayManager.currentDayTime)
					{
					case TimeOfDayManager.DayTime.dawn:
						detectionDistance += dawnModifier;
						break;
					case TimeOfDayManager.DayTime.afternoon:
						detectionDistance += dayModifier;
						break;
					case TimeOfDayManager.DayTime.dusk:
						detectionDistance += duskModifier;
						break;
					case TimeOfDayManager.DayTime.midnight:
						detectionDistance += nightModifier;
						break;
					}
				}
			}

			if (distance <= detectionDistance)
			{
				// Insertion sort: the loop runs one past the end so a hit farther than all current
				// ones is appended, and ties go after equal distances. Example: with temporary
				// distances 3 and 7, a new 5 is inserted at index 1.
				for (int i = 0; i < tempTransforms.Count + 1; i++)
				{
					if (i == tempTransforms.Count || distance < tempDistances[i])
					{
						tempTransforms.Insert(i, transformToConsider);
						tempDistances.Insert(i, distance);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces the target lists with the temporary contents in order and leaves the temporary
	/// lists empty for the next category.
	/// </summary>
	private void CopyTempTo(List<Transform> copyTransformsTo, List<float> copyDistancesTo)
	{
		copyTransformsTo.Clear();
		copyDistancesTo.Clear();

		while (tempTransforms.Count > 0)
		{
			copyTransformsTo.Add(tempTransforms[0]);
			copyDistancesTo.Add(tempDistances[0]);
			tempTransforms.RemoveAt(0);
			tempDistances.RemoveAt(0);
		}
	}
	
	private void CopyCreatures(List<Transform> creatureTransforms, List<CreatureFSM> creatures)
	{
		creatures.Clear();
		foreach (Transform transform in creatureTransforms)
			creatures.Add(DetectionRegistry.GetCreatureFSM(transform));
	}

	private void CopyCarcasses(List<Transform> carcassTransforms, List<Carcass> carcasses)
	{
		carcasses.Clear();
		foreach (Transform transform in carcassTransforms)
			carcasses.Add(DetectionRegistry.GetCarcass(transform));
	}

	/// <summary>
	/// Infinity for an empty list lets callers compare the distance without checking for null.
	/// </summary>
	private float GetClosest(List<float> distances)
	{
		if (distances.Count > 0)
		{
			return distances[0];
		}
		else
		{
			return Mathf.Infinity;
		}
	}

	private Transform GetClosest(List<Transform> transforms)
	{
		if (transforms.Count > 0)
		{
			return transforms[0];
		}
		else
		{
			return null;
		}
	}

	public CreatureFSM GetClosestEnemy(out float distance)
	{
		UpdateDetectionsIfNeeded();
		distance = GetClosest(detectedEnemyDistances);
		if (detectedEnemies.Count > 0)
		{
			return detectedEnemies[0];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Returns the component's own lists, which are cleared and refilled on later rebuilds, so a
	/// kept reference sees those changes.
	/// </summary>
	public List<CreatureFSM> GetEnemies(out List<float> distances)
	{
		UpdateDetectionsIfNeeded();
		distances = detectedEnemyDistances;
		return detectedEnemies;
	}

	public CreatureFSM GetClosestPrey(out float distance)
	{
		UpdateDetectionsIfNeeded();
		distance = GetClosest(detectedPreyDistances);
		if (detectedPreys.Count > 0)
		{
			return detectedPreys[0];
		}
		else
		{
			return null;
		}
	}

	public List<CreatureFSM> GetPreys(out List<float> distances)
	{
		UpdateDetectionsIfNeeded();
		distances = detectedPreyDistances;
		return detectedPreys;
	}

    public Carcass GetClosestCarcass(out float distance)
	{
		UpdateDetectionsIfNeeded();
		distance = GetClosest(detectedCarcassDistances);
		if (detectedCarcasses.Count > 0)
		{
			return detectedCarcasses[0];
		}
		else
		{
			return null;
		}
	}

	public List<Carcass> GetCarcasses(out List<float> distances)
	{
		UpdateDetectionsIfNeeded();
		distances = detectedCarcassDistances;
		return detectedCarcasses;
	}

	/// <summary>
	/// Checks the results of the last rebuild without triggering a new one.
	/// </summary>
	public bool CanSee(Transform target)
	{
		return detectedEnemyTransforms.Contains(target) || detectedPreyTransforms.Contains(target) || detectedCarcassTransforms.Contains(target);
	}

	public void Update()
	{
		// Only the owning instance rebuilds from Update; on other clients the lists change only
		// when a getter is called.
		if (GlobalState.DoNetworking && !photonView.isMine)
			return;
		
		UpdateDetectionsIfNeeded();
	}
}
