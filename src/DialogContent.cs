/*
 * Serializable data bag holding a dialog's heading, body text assets, button labels, button delay
 * and height.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogContent
{
	public string headingText;

	public TextAsset bodyText;

	public TextAsset bodyTextMobile;

	public string buttonText;

	public string cancelButtonText;

	public float delayBeforeButtons;

	public int height = 350;
}
