// Stand-in for the Virtual Controls Suite analog joystick: an on-screen stick found by its vcName. Nothing drags
// it here, so it reads zero unless SetAxes sets it; a locked stick reads zero.
using System.Collections.Generic;
using UnityEngine;

public abstract class VCAnalogJoystickBase : MonoBehaviour
{
	static readonly Dictionary<string, VCAnalogJoystickBase> instances = new Dictionary<string, VCAnalogJoystickBase>();

	public string vcName;
	public float dragDeltaMagnitudeMaxPixels;

	float axisX;
	float axisY;
	protected bool locked;

	public static VCAnalogJoystickBase GetInstance(string vcName)
	{
		VCAnalogJoystickBase joystick;
		instances.TryGetValue(vcName ?? "", out joystick);
		return joystick;
	}

	internal static void ResetInstances()
	{
		instances.Clear();
	}

	void Awake()
	{
		instances[vcName ?? ""] = this;
	}

	void OnDestroy()
	{
		VCAnalogJoystickBase registered;
		if (instances.TryGetValue(vcName ?? "", out registered) && registered == this)
		{
			instances.Remove(vcName ?? "");
		}
	}

	public float AxisX
	{
		get { return locked ? 0f : axisX; }
	}

	public float AxisY
	{
		get { return locked ? 0f : axisY; }
	}

	// Moves the stick: each axis from -1 to 1.
	public void SetAxes(float x, float y)
	{
		axisX = Mathf.Clamp(x, -1f, 1f);
		axisY = Mathf.Clamp(y, -1f, 1f);
	}
}

public class VCAnalogJoystickGuiTexture : VCAnalogJoystickBase
{
	public void SetLocked(bool value)
	{
		locked = value;
	}
}
