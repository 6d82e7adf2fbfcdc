/*
 * Groups one waypoint per named bank for a single crossing; WaterBodyManager reads the entry
 * matching a creature's bank.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RiverCrossing
{
	public Transform northWaypoint;
	public Transform southEastWaypoint;
	public Transform southWestWaypoint;
}
