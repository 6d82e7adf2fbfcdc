using System;
using UnityEngine;

/// <summary>
/// One text of the Episode 2 mission dialogs.
/// </summary>
[Serializable]
public class Ep2DialogText
{
	public string heading;
	[Multiline]
	public string text;
	public string buttonText = "OK";

	public Ep2DialogText()
	{
	}

	public Ep2DialogText(string heading, string text)
	{
		this.heading = heading;
		this.text = text;
	}
}
