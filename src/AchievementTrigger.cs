/*
 * Tracks which network players are inside this trigger volume and, on each entry, reports the
 * achievement id with the current occupant count to the achievement manager. Players are added on
 * enter and removed on exit, and null entries are pruned before counting.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementTrigger : MonoBehaviour
{
	public string achievementId;

	private List<CreatureFSM> playersInside;

	public void Awake()
	{
		playersInside = new List<CreatureFSM>();
	}

	public void OnTriggerEnter(Collider enterer)
	{
		CreatureFSM creatureFSM = DetectionRegistry.GetCreatureFSM(enterer.transform);
		// Colliders that do not belong to a network player are ignored, so only players affect the
		// count.
		if (NetworkController.GetPlayers().Contains(creatureFSM))
		{
			playersInside.Add(creatureFSM);
			for (int i = 0; i < playersInside.Count; i++)
			{
				if (playersInside[i] == null)
				{
					playersInside.RemoveAt(i);
				}
			}
			if (!string.IsNullOrEmpty(achievementId))
			{
				AchievementManager.Main.AchievementTriggerEntered(achievementId, playersInside.Count);
			}
		}
	}

	public void OnTriggerExit(Collider exiter)
	{
		CreatureFSM creatureFSM = DetectionRegistry.GetCreatureFSM(exiter.transform);
		if (NetworkController.GetPlayers().Contains(creatureFSM))
		{
			playersInside.Remove(creatureFSM);
		}
	}
}
