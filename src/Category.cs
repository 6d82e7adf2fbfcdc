using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

// Note: for XML serialization, type attributes need to be set as public.
[XmlRoot(ElementName = "category")]
public class Category
{
	[XmlElement(typeof(string), ElementName = "phrase")]
	public List<string> Phrases;
	[XmlAttribute("name")]
	public string Name;

	public Category ()
	{
	}
	/// <summary>
	/// Public interface for adding a phrase, because I don't want users influencing 
	/// our arrays directly.
	/// </summary>
	public void AddPhrase(string phrase){
		if (Phrases == null) {
			Phrases = new List<string>();
		}
		Phrases.Add(phrase);
	}

	/// <summary>
	/// This is used for chat delivery to a specific category. 
	/// If the number requested is greater or equal to the list length, then the full list is returned.
	/// </summary>
	public List<string> GetFirstEntries(int num){
		// When num is at least the count, the stored list itself is returned; e.g. 3 phrases with
		// num 5 gives Phrases, num 2 gives a new two-item list.
		if (Phrases.Count <= num) {
			return Phrases;
		}
		List<string> output = new List<string>();
		// A negative num makes GetRange throw.
		output.AddRange(Phrases.GetRange (0, num));
		return output;
	}

}
