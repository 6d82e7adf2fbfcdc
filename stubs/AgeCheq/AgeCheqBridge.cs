// Stand-in for the AgeCheq SDK's bridge to its web service: on the age check's object, it takes the PIN that the
// game sends by `SubmitPinJavascript` and answers on a later frame by message, from the parents' PINs kept in
// AgeCheq/parents.txt of the data directory: one PIN a line, followed by "authorized" once the parent authorised
// the game. An unknown PIN gets OnInvalidPin, a known one OnAppNotAuthorized until authorised, then
// OnAppAuthorized(pin).
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

public class AgeCheqBridge : MonoBehaviour
{
	public static string ParentsFile
	{
		get { return Path.Combine(Engine.DataDirectory, "AgeCheq", "parents.txt"); }
	}

	void SubmitPinJavascript(string pin)
	{
		string[] entry = File.Exists(ParentsFile) ? File.ReadAllLines(ParentsFile).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
			.FirstOrDefault(e => e.Length > 0 && e[0] == pin) : null;
		if (entry == null)
		{
			StartCoroutine(Answer("OnInvalidPin", null));
		}
		else if (entry.Length > 1 && entry[1] == "authorized")
		{
			StartCoroutine(Answer("OnAppAuthorized", pin));
		}
		else
		{
			StartCoroutine(Answer("OnAppNotAuthorized", null));
		}
	}

	IEnumerator Answer(string message, string value)
	{
		yield return null;
		if (value == null)
		{
			SendMessage(message);
		}
		else
		{
			SendMessage(message, value);
		}
	}
}
