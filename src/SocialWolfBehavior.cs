/*
 * A serializable set of string values for five social stances: aggressive, neutral, submissive,
 * affiliative and run. Each stance has an incline and a decline value for raycast hits and one
 * label for misses.
 */
using System;

[Serializable]
public class SocialWolfBehavior {
	// values for Raycast hits
	public string aggressiveOnIncline;
	public string aggressiveOnDecline;
	
	public string neutralOnIncline;
	public string neutralOnDecline;
	
	public string submissiveOnIncline;
	public string submissiveOnDecline;
	
	public string affiliativeOnIncline;
	public string affiliativeOnDecline;
	
	public string runOnIncline;
	public string runOnDecline;
	
	
	// alternative values when raycast miss
	public string aggressiveLabel;
	public string neutralLabel;
	public string submissiveLabel;
	public string affiliativeLabel;
	public string runLabel;
}
