using UnityEngine;

/// <summary>
/// Steps of a fox's pounce on a mouse, in the order they happen.
/// </summary>
public enum MousingStep
{
	PrePounce,
	StartPounce,
	InAir,
	Landed,
	Finished
}
