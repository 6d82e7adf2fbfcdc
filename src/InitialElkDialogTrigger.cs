/*
 * Starts the elk tutorial once, when the local player enters this trigger while its flock still
 * has members. The static MissionZone.elkTutorialShown flag stops it repeating.
 */
using UnityEngine;

public class InitialElkDialogTrigger : MonoBehaviour {
	
	private QuestAlert questAlert;
	private Flock flock;

	public void Awake()
	{
		questAlert = FindObjectOfType<QuestAlert>();
		flock = GetComponent<Flock>();
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == NetworkController.GetLocalPlayer().gameObject)
		{
			if (flock.Members.Count > 0 && !MissionZone.elkTutorialShown)
			{
				StartCoroutine(questAlert.ShowTutorial(35));
				MissionZone.elkTutorialShown = true;
			}				
		}
	}	
}
