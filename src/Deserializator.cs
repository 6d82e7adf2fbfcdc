/*
 * Reads XML from a file into one string and parses such strings into a PhraseCategories object
 * with XmlSerializer.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

public class Deserializator {
	public static string GetXmlByPath(string path) {
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.Load(path);
		
		return xmlDoc.OuterXml.ToString();
	}
	
	public static PhraseCategories Deserialize(string xml) {
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(PhraseCategories));

		// The string becomes UTF-8 bytes in a memory stream, which the text reader then parses.
		byte[] bytes = Encoding.UTF8.GetBytes(xml);
		MemoryStream stream = new MemoryStream(bytes);

		using (XmlTextReader reader = new XmlTextReader(stream)) {
			reader.XmlResolver = null;
			PhraseCategories phraseKit = (PhraseCategories) xmlSerializer.Deserialize(reader);

			return phraseKit;
		}
	}
}
