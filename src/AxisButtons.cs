using System.Collections.Generic;
using UnityEngine;

public class AxisButtons : MonoBehaviour
{
	public float buttonDownThreshold = 0.2f;

	public string[] axisButtonNames;

	/// <summary>
	/// Parallel to axisButtonNames: a true entry means the axis counts as pressed when pushed in
	/// the negative direction.
	/// </summary>
	public bool[] axisButtonInversions;

	private Dictionary<string, AxisButtonState> axisButtonStates;

	private static AxisButtons main;

	private static AxisButtons Main
	{
		get
		{
			if (main == null)
			{
				main = FindObjectOfType<AxisButtons>();
			}
			return main;
		}
	}

	public void Awake()
	{
		axisButtonStates = new Dictionary<string, AxisButtonState>();
		foreach (string axisButtonName in axisButtonNames)
		{
			axisButtonStates[axisButtonName] = AxisButtonState.Inactive;
		}
	}

	public void Update()
	{
		for (int i = 0; i < axisButtonNames.Length; i++)
		{
			string key = axisButtonNames[i];
			bool inverted = axisButtonInversions[i];
			// With the 0.2 default, a normal axis is pressed at 0.2 or above and an inverted one
			// at -0.2 or below.
			bool pressed = ((!inverted) ? (Input.GetAxisRaw(key) >= buttonDownThreshold) : (Input.GetAxisRaw(key) <= 0f - buttonDownThreshold));
			AxisButtonState value = axisButtonStates[key];
			switch (axisButtonStates[key])
			{
			case AxisButtonState.Inactive:
				if (pressed)
				{
					value = AxisButtonState.Down;
				}
				break;
			case AxisButtonState.Down:
				if (pressed)
				{
					value = AxisButtonState.Active;
				}
				else
				{
					value = AxisButtonState.Inactive;
				}
				break;
			case AxisButtonState.Active:
				if (!pressed)
				{
					value = AxisButtonState.Up;
				}
				break;
			case AxisButtonState.Up:
				if (!pressed)
				{
					value = AxisButtonState.Inactive;
				}
				else
				{
					// Pressing again right after a release skips Down, so no new GetButtonDown is
					// reported.
					value = AxisButtonState.Active;
				}
				break;
			}
			axisButtonStates[key] = value;
		}
	}

	/// <summary>
	/// The name must be listed in axisButtonNames, or the dictionary lookup throws.
	/// </summary>
	public static bool GetButton(string axisButtonName)
	{
		return Input.GetButton(axisButtonName) || Main.axisButtonStates[axisButtonName] == AxisButtonState.Down || Main.axisButtonStates[axisButtonName] == AxisButtonState.Active;
	}

	public static bool GetButtonDown(string axisButtonName)
	{
		return Input.GetButtonDown(axisButtonName) || Main.axisButtonStates[axisButtonName] == AxisButtonState.Down;
	}

	public static bool GetButtonUp(string axisButtonName)
	{
		return Input.GetButtonUp(axisButtonName) || Main.axisButtonStates[axisButtonName] == AxisButtonState.Up;
	}
}
