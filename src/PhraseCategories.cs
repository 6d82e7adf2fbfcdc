/*
 * XmlSerializer maps a categories root element, its kill_switch attribute and its category
 * children onto this class.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
 
[XmlRoot(ElementName = "categories")]
public class PhraseCategories {
	[XmlAttribute("kill_switch")]
	public string KillSwitch { get; set; }
	
	[XmlElement(typeof(Category), ElementName = "category")]
	public List<Category> Categories;
}
