// Stand-in for the standard asset Water and the Water3 water script: they hold their mode and flags; nothing is drawn.
using UnityEngine;

public class Water : MonoBehaviour
{
	public enum WaterMode
	{
		Simple,
		Reflective,
		Refractive,
	}

	public WaterMode m_WaterMode;
}

public class Water3 : MonoBehaviour
{
	public bool HandleUnderWater { get; set; }

	public bool IsStill { get; set; }
}
