/*
 * Component holding only a build date, a chat type and text assets.
 */
using UnityEngine;

public class LexiconContents : MonoBehaviour {
	public string buildDate;
	public TextAsset lexiconFile;
	public TextAsset badwordsFile;
	public TextAsset phraseChatFile;
	public TextAsset mpRulesFile;
	public string chatType;
}
