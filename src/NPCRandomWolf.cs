/*
 * Spawns a generic wolf prefab and randomizes its sex, maximum health, aggressiveness and name.
 */
using UnityEngine;

public class NPCRandomWolf : MonoBehaviour {
	public GameObject npcWolfPrefab;

	public string[] randomNames;

	public GameObject InstantiateRandomNPC (Transform tr) {
		GameObject wolf = Instantiate(npcWolfPrefab,tr.position,tr.rotation) as GameObject;
		Physiology wolfPhys;
		
		wolfPhys = wolf.GetComponent<Physiology>();
		if(Random.value < 0.5f) {
			wolfPhys.sex = Sex.Male;
		} else {
			wolfPhys.sex = Sex.Female;
		}

		// E.g. a prefab maxHealth of 80 gives a range of 50 to 110, rounded up; the upper bound is
		// at least 100.
		wolfPhys.maxHealth = Mathf.Ceil(Random.Range(Mathf.Max(0,wolfPhys.maxHealth-30),Mathf.Max(wolfPhys.maxHealth+30,100)));
		wolfPhys.health = wolfPhys.maxHealth;
		// Varies by ±0.3 around the prefab value, with the lower bound at least 0 and the upper
		// bound at least 1.
		wolfPhys.naturalAggressiveness = Random.Range(Mathf.Max(0,wolfPhys.naturalAggressiveness-0.3f),Mathf.Max(wolfPhys.naturalAggressiveness+0.3f,1));
		wolfPhys.aggressiveness = wolfPhys.naturalAggressiveness;
		
		if(randomNames.Length > 0) {
			wolfPhys.ProperName = randomNames[Random.Range(0,randomNames.Length)];
		} else {
			wolfPhys.ProperName = "Wolf";
		}
		return wolf;
	}
}
