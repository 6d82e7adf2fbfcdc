/*
 * Once the pup-training mission is unlocked, copies the pack's affinity into the wolf meters every
 * frame.
 */
using UnityEngine;

public class Affinity : MonoBehaviour {
	public WolfMeters meters;
	
	public void Awake() {
	}
	
	public void Start() {
		meters = FindObjectOfType(typeof(WolfMeters)) as WolfMeters;
	}

	public void Update() {
		if(TrainPupsMission.Main.MissionIsUnlocked) {
			meters.SetAffinity(PupManager.PackAffinity);
		}
	}
	
}
