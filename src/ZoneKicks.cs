/*
 * Serializable concrete subclass of its base type, adding no members of its own.
 */
using UnityEngine;

[System.Serializable]
public class ZoneKicks : ZoneKicks_
{
	
}
