/*
 * Runs the pup-growing stage. It starts predator attacks with a breather time chosen for the
 * current difficulty, keeps updating them each frame, and reports completion once every pup
 * reaches the target weight.
 */
using System;
using UnityEngine;

[Serializable]
public class GrowPupsSettings_
{
	public float maxPoundsAtMissionStart = 10f;
	public float poundsForEachFeeding = 2f;
	public float pupTargetWeight = 15f;
}

public class GrowPupsMission : Ep2Mission
{
	public float[] predatorMinBreatherDurationByDifficulty;
	public float[] predatorMaxBreatherDurationByDifficulty;

	private static GrowPupsMission main;
	public static GrowPupsMission Main 
	{
		get
		{
			if (GrowPupsMission.main == null)
			{
				GrowPupsMission.main = GameObject.FindObjectOfType<GrowPupsMission>();
			}
			
			return GrowPupsMission.main;
		}
	}
	
	public void OnDisable()
  	{
		GrowPupsMission.main = null;
	}
	
	public float maxPoundsAtMissionStart = 10f;
	public float poundsForEachFeeding = 2f;
	public float pupTargetWeight = 15f;
	
	public override void SetupMission()
	{
	}		
	
	public override void MissionStarting()
	{
		// The first breather is random between the difficulty's minimum and maximum, so both
		// arrays need an entry for the difficulty index.
		DefendDenMission.Main.InitPredators(
			UnityEngine.Random.Range(
				predatorMinBreatherDurationByDifficulty[GlobalStated.DifficultyLevel],
				predatorMaxBreatherDurationByDifficulty[GlobalStated.DifficultyLevel]
				));
	}
	
	public bool CheckFinished()
	{
		bool toReturn = true;
		
		// Any pup under pupTargetWeight makes the result false. An empty pup list returns true.
		foreach (PupFSM pup in PupManager.Pups)
		{
			if (pup.Weight < pupTargetWeight)
			{
				toReturn = false;
			}
		}
		
		return toReturn;
	}
	
	public override void MissionUpdate ()
	{
		DefendDenMission.Main.UpdatePredators(true,
			predatorMinBreatherDurationByDifficulty[GlobalStated.DifficultyLevel],
			predatorMaxBreatherDurationByDifficulty[GlobalStated.DifficultyLevel]);
	}
	
	public override void MissionCleanup()
	{
	}
	
	public override string ToString()
	{
		return "Grow Pups";
	}
}
