/*
 * Serializable record for one body extra: its icon, low-poly model name, stat modifiers and
 * purchase flag.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class BodyExtraEntry
{
	public Texture2D icon;
	public string name;
	public string lopolyModelName;
	
	public float strengthModifier = 0;
	public float staminaModifier = 0;
	public float speedModifier = 0;
	
	public bool purchased = false;
}
