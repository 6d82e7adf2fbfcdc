using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class TerritoryWedge
{
    public Transform leftBorder;        //the territory border marking the left border of the pie wedge
    public Transform rightBorder;       
	
	DenTerritory territory;
	float lastUpdateTime;
	
	Vector3 centerVector = Vector3.zero;
	Dictionary<Transform, float> markings = new Dictionary<Transform, float>();
	Dictionary<Transform, float> modifiers = new Dictionary<Transform, float>();
	List<Transform> removeKeys = new List<Transform>();
	
	public TerritoryWedge(DenTerritory territory)
	{
		this.territory = territory;
	}
	
	//get a middle vector between left and right billboard
	public Vector3 CenterVector 
	{
		get 
		{ 
			// Zero means not yet computed, so both borders must be set before the first read.
			if(centerVector == Vector3.zero)
			{
				GameObject cen = new GameObject();
				cen.name = "wedge center";
				cen.transform.position = territory.Center;
				cen.transform.rotation = Quaternion.Slerp(leftBorder.rotation,rightBorder.rotation,0.5f);
				
				centerVector = cen.transform.TransformDirection(Vector3.forward);
				Object.Destroy(cen);
			}
            return centerVector;
		}
                
		private set{ centerVector = value;}
	}
	
	public Dictionary<Transform, float> Markings{
		get{return markings;}
		private set{}
	}
	/// <summary>
	/// Computes the adjusted marking weight, considering its components: 
	/// originally planted value, distance from territory center, marking-type multiplier, and aging multiplier over time
	/// </summary>
	/// <returns>The quality value for the marking.</returns>
	/// <param name="m">The marking.</param>
	public float QualityValueForMarking(Transform m)
	{
		float distanceMod = territory.DistanceRatioFromCenter(m.position);
		
		float originalMod = 1;

		TerritoryMarkingLevels_ marking = TerritoryMarkingLevels_.GetMarkingLevelForExperience(MarkTerritoryMission.Main.MarkingLevels, Physiology.GetHighestExperience());

		if(m.name == "howl")
			originalMod = marking.HowlMultiplierForDistance(distanceMod);
		else if(m.name == "sw")
			originalMod = 0.5f;
		else
			originalMod = marking.PeeMultiplierForDistance(distanceMod);
		
		//an additional optional value (to let different kinds of situations effect the value of a marking)
		//(dominance attack multiplies with 1.5, for example)			
		float additionalMod = 1f;
		if(modifiers.ContainsKey(m))
			additionalMod = modifiers[m];
        
		//aging multiplier
		float agingMod = (1f - (Time.time - Markings[m])/MarkTerritoryMission.MarkLifetime);
			
		float value =  additionalMod * originalMod * agingMod;
		// Halved after all other multipliers are applied.
		if(m.name.Contains("matepee")) value /= 2;
		
		return value;
	}
	
	/// <summary>
	/// Sorts the markings dictionary according to staleness
	/// </summary>
	/// <returns>The dictionary.</returns>
	/// <param name="data">Data.</param>
	public static Dictionary<Transform, float> SortDictionary(Dictionary<Transform, float> data)
    {
        List<KeyValuePair<Transform, float>> list = new List<KeyValuePair<Transform, float>>(data);
 
        // Sort the list.
        list.Sort((first, second) => second.Value.CompareTo(first.Value));

        Dictionary<Transform, float> sorted = new Dictionary<Transform, float>();
        foreach(KeyValuePair<Transform, float> pair in list)
            sorted.Add(pair.Key, pair.Value);
        return sorted;
    }

	static System.Comparison<KeyValuePair<Transform, float>> wd;

	private void NormalizeMarks()
	{
		//sort the the marks from newest to oldest
        markings = SortDictionary(markings);
        
		//go through the sorted marks, add values until the quality value has been reached
		float addedValue = 0f;
		
		List<Transform> remover = new List<Transform>();
        
		foreach(Transform trans in Markings.Keys)
		{
			addedValue += QualityValueForMarking(trans);
			
			//if the quality max value per territory piece has been reached
			if(addedValue >= DenTerritory.MarkingsPerWedge)
			{
				remover.Add(trans);
				//all the others (older) discount their timestamps
			}
		}
		for(int i = 0; i < remover.Count; i++)
		{
			// Pushing the timestamp back 20 s makes these marks count as older, so they fade and
			// are removed sooner.
			Markings[remover[i]] -= 20f;	
		}
	}
	
	public void MultiplyQualityBy(float mod)
	{
		foreach(Transform tr in Markings.Keys)
		{
			if(!modifiers.ContainsKey(tr))
			{
				modifiers.Add(tr,mod);
			}
			else
			{
				// Modifiers compound: applying 1.5 twice gives 2.25. Only marks present at the
				// time of the call are affected.
				modifiers[tr] *= mod;
			}
		}
	}

	public void Update () 
	{
		if(Time.time - lastUpdateTime > 0.5f)
		{
			//if everything is marked, normalize the markings values
			if(ActualQuality / DenTerritory.MarkingsPerWedge > 1f)
			{
				NormalizeMarks();
			}
			//age the markings
			foreach(Transform trans in Markings.Keys)
			{
				if(Time.time - Markings[trans] > MarkTerritoryMission.MarkLifetime)
				{
					removeKeys.Add(trans);
				}
			}
			//remove the old keys (cannot remove while looping, so this is done in two passes)
			foreach(Transform removable in removeKeys)
			{
				Markings.Remove(removable);
				if(modifiers.ContainsKey(removable))
					modifiers.Remove(removable);
			
				// The key may already have been destroyed elsewhere, and Unity's null check
				// catches that.
				if(removable != null)
				{
					GameObject go = removable.gameObject;
					Object.Destroy(go);
			   	}
				
			}
			removeKeys.Clear();
			lastUpdateTime = Time.time;
		}
	}
	
	private float ActualQuality 
	{
		get
		{
			float traKkaa = 0f;
			foreach(Transform tr in Markings.Keys)
			{
				traKkaa += QualityValueForMarking(tr);
			}
			return traKkaa;
		}
	} 
	float cachedQuality;
	float lastQualityTime;

	public void ResetCalculationOptimisation()
	{
		lastQualityTime = float.NegativeInfinity;
	}
    
	public float WedgeQuality
	{
		get
		{
			// Recomputes at most every 0.5 s. ResetCalculationOptimisation forces the next read to
			// recompute.
			if(Time.time - lastQualityTime > 0.5f)
			{
				//markings per territory wedge max value
				float mpw = DenTerritory.MarkingsPerWedge;
				float actualq = ActualQuality;
				lastQualityTime = Time.time;
				
				// With an actual value of 6 and mpw of 4, 1.5 is clamped to 1.
				cachedQuality = Mathf.Clamp(actualq / mpw, 0f, 1f);
				return cachedQuality;
			}
			else
			{
				return cachedQuality;
			}
		}
        
		private set{}
	}
	
}
