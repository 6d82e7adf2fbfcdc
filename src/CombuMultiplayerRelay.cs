/*
 * Sends an achievement grant over Photon to the player who owns a given creature, so the grant
 * runs on that player's machine through their local achievement manager.
 */
using UnityEngine;
using Combu;

//MonoBehaviour for transmitting multiplayer messages.
public class CombuMultiplayerRelay : Photon.MonoBehaviour {
	//References.
	AchievementManager achievementManager;
	
	public void Awake() {
		//Find references.
		achievementManager = FindObjectOfType<AchievementManager>();
	}
	
	public void GrantAchievement(string achievementId, float percentageAdded, CreatureFSM player) {
		// Targets only the owner of that creature's photon view.
		photonView.RPC("RemoteGrantAchievement", player.photonView.owner, achievementId, percentageAdded);
	}
	
	[RPC]
	public void RemoteGrantAchievement(string achievementId, float percentageAdded) {
		achievementManager.GrantAchievement(achievementId, percentageAdded);
	}
}
