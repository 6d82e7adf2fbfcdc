using UnityEngine;

/// <summary>
/// Steps of two pups wrestling, in the order they happen.
/// </summary>
public enum WrestleStep
{
	Approach,
	Align,
	PlayAnimation,
	Done
}
