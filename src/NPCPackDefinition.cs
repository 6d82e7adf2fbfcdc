/*
 * Holds a pack's roster of wolf definitions and spawns a random living member, tagging the spawned
 * wolf's Physiology with the pack's name. Awake strips "(Clone)" so that tag matches the authored
 * name.
 */
using UnityEngine;
using System.Collections;

public class NPCPackDefinition : MonoBehaviour {
	public NPCWolfDefinition[] packMembers;
	public NPCRandomWolf randomWolfBase;

	public void Awake () {
		name = name.Replace("(Clone)",string.Empty);
	}

	/// <summary>
	/// With no living member of the requested sex no wolf is made, and null is returned.
	/// </summary>
	public GameObject InstantiateRandomPackMember (Transform tr, bool limitBySex, Sex sex, NPCWolfType type) {
		ArrayList undeadMembers = new ArrayList();

		// The sex filter applies only when limitBySex is true.
		foreach(NPCWolfDefinition def in packMembers){
			if(def.isDead == false){
				if(limitBySex == false || def.sex == sex){
					undeadMembers.Add(def);
				}
			}
		}

		if(undeadMembers.Count == 0){
			return null;
		}

		// The integer Range excludes its maximum, so the index runs from 0 to Count - 1.
		int packMemberIndex = Random.Range(0,undeadMembers.Count);
		GameObject wolf = (undeadMembers[packMemberIndex] as NPCWolfDefinition).InstantiateNPC(tr,type);

		Physiology wolfPhys;

		wolfPhys = wolf.GetComponent<Physiology>();

		wolfPhys.packName = name;

		return wolf;
	}

	public GameObject InstantiateRandomPackMember (Transform tr, NPCWolfType type) {
		// limitBySex is false, so the Sex.Female argument has no effect.
		return InstantiateRandomPackMember(tr,false,Sex.Female,type);
	}

	/// <summary>
	/// Returns the first member with a matching name, or null.
	/// </summary>
	public NPCWolfDefinition GetMemberByName(string nm){
		NPCWolfDefinition desired;

		foreach(NPCWolfDefinition nwd in packMembers)
		{
			if(nwd.name == nm)
			{
				desired = nwd;
				return desired;
			}
		}
		return null;
	}
}
