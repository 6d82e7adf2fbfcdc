/*
 * Swaps the scene's LeafSpawner to this zone's leaf particle system while the local player is
 * inside the trigger, and reverts it on exit. The spring variant is chosen if the landscape
 * reports spring at the moment of entry, so a season change while inside takes effect only on the
 * next entry.
 */
using UnityEngine;

public class LeafZone : MonoBehaviour {

	public ParticleSystem leafParticleSystem;
	public ParticleSystem leafParticleSystemSpring;

	LeafSpawner leafSpawner;
	LandscapeQualityManager landscapeQualityManager;

	public void Awake(){
		leafSpawner = FindObjectOfType<LeafSpawner>();
		landscapeQualityManager = LandscapeQualityManager.Main;
	}

	public void OnTriggerEnter(Collider other){
		if (NetworkController.IsLocalPlayer(other.transform)) {
			if (landscapeQualityManager.IsSpring ()) {
				leafSpawner.SetParticleSystem (leafParticleSystemSpring);
			} else {
				leafSpawner.SetParticleSystem (leafParticleSystem);
			}
		}
	}

	public void OnTriggerExit(Collider other){
		if (NetworkController.IsLocalPlayer(other.transform)) {
			leafSpawner.RevertParticleSystem();		
		}
	}
}
