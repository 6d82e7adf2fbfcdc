/*
 * Pairs a stranger zone root with a kick-to transform.
 */
using System;
using UnityEngine;

[Serializable]
public class ZoneKicks_  
{
	public Transform strangerZoneRoot;
	public Transform kicksPlayerTo;

}
