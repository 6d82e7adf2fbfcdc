/*
 * Serializable subclass of its base type with an empty public constructor, nothing else.
 */
using UnityEngine;

[System.Serializable]
public class GrowPupsSettings : GrowPupsSettings_
{
	public GrowPupsSettings(){
		
	}
}
