/*
 * Describes one named pack wolf and spawns it from one of three behaviour prefabs. It copies sex,
 * aggressiveness, strength, name and pelt onto the instance.
 */
using UnityEngine;

public class NPCWolfDefinition : MonoBehaviour {

	public GameObject socialPrefab;
	public GameObject pupKillerPrefab;
	public GameObject patrollingPrefab;

	public Sex sex;
	
	public Color peltColor = Color.grey;

	public int peltPackageIndex = 0;
	public int peltIndex = 0;
	
	public float aggressiveness = 0.5f;
	public float strength = 5.0f;

	public bool isDead = false;

	public GameObject InstantiateNPC (Transform tr, NPCWolfType type) {
		GameObject prefab = null;		
		switch(type) {
			case NPCWolfType.Social: {
				prefab = socialPrefab;
				break;
			}
			case NPCWolfType.PupKiller: {
				prefab = pupKillerPrefab;
				break;
			}
			case NPCWolfType.Patrolling: {
				prefab = patrollingPrefab;
				break;
			}
		}
		
		GameObject wolf;
		// Networked spawning loads the prefab by the resource path "Prefabs/" plus its name, so it
		// must exist there.
		if(GlobalState.DoNetworking == false)
			wolf = Instantiate(prefab,tr.position,tr.rotation) as GameObject;
		else
			wolf = PhotonNetwork.Instantiate("Prefabs/"+prefab.name, tr.position, tr.rotation,0);

		Physiology wolfPhys;

		wolfPhys = wolf.GetComponent<Physiology>();
		wolfPhys.sex = sex;
		// Sets natural aggressiveness only; the current aggressiveness is left as the prefab's.
		wolfPhys.naturalAggressiveness = aggressiveness;
		wolfPhys.strength = strength;
		wolfPhys.ProperName = name;
		WolfPelts pelts = wolf.GetComponentInChildren<WolfPelts>();
		
		// Pelt color and texture are applied only if a WolfPelts exists among the children.
		if(pelts) {
			pelts.SetPeltColor(peltColor,wolf.transform);
			pelts.SetPeltTexture(peltPackageIndex,peltIndex,wolf.transform);
		}

		return wolf;
	}
}
