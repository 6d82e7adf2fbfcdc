// Stand-in for the Virtual Controls Suite buttons: on-screen buttons found by their vcName. Nothing is touched
// here, so a button reports not pressed unless SetPressed sets it.
using System.Collections.Generic;
using UnityEngine;

public abstract class VCButtonBase : MonoBehaviour
{
	static readonly Dictionary<string, VCButtonBase> instances = new Dictionary<string, VCButtonBase>();

	public string vcName;

	bool pressed;
	int changeFrame = -1;

	public static VCButtonBase GetInstance(string vcName)
	{
		VCButtonBase button;
		instances.TryGetValue(vcName ?? "", out button);
		return button;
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
		VCButtonBase registered;
		if (instances.TryGetValue(vcName ?? "", out registered) && registered == this)
		{
			instances.Remove(vcName ?? "");
		}
	}

	public bool Pressed
	{
		get { return pressed; }
	}

	public bool PressBeganThisFrame
	{
		get { return pressed && changeFrame == Time.frameCount; }
	}

	public bool PressEndedThisFrame
	{
		get { return !pressed && changeFrame == Time.frameCount; }
	}

	// Presses or releases the button between frames; the press begins or ends in the next frame.
	public void SetPressed(bool value)
	{
		if (value != pressed)
		{
			pressed = value;
			changeFrame = Time.frameCount + 1;
		}
	}

	public void ResetState()
	{
		pressed = false;
		changeFrame = -1;
	}
}

// A button drawn by two child objects, one for each state.
public class VCButtonWithBehaviours : VCButtonBase
{
	public GameObject upStateObject;
	public GameObject pressedStateObject;
}

public class VCButtonGuiTexture : VCButtonWithBehaviours
{
}
