using UnityEngine;

/// <summary>
/// Which kind of stranger wolf an NPC definition spawns.
/// </summary>
public enum NPCWolfType
{
	Social,
	PupKiller,
	Patrolling
}
