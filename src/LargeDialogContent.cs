/*
 * Serializable data for one large dialog: heading, several body text variants, images, button
 * labels, tutorial texts and a music track name, with no logic of its own.
 */
using UnityEngine;

[System.Serializable]
public class LargeDialogContent {
	public string headingText;
	public TextAsset bodyText;
	public TextAsset bodyTextMobile;
	public TextAsset bodyTextPhone;
	public TextAsset mpBodyText;
	public Texture2D image;
	public string buttonText;
	public string cancelButtonText;
	public string mpSingleButtonText;
	
	//for tutorials
	public TextAsset tutorialText;
	public TextAsset tutorialTextMobile;
	public TextAsset previousMissionCompletedText;
	public Texture2D tutorialImage;
	
	public string musicTrack;
}
