using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One message or news row, cloned from an example row by CombuMessages and CombuNews: the toggle
/// selects it, text is the label shown while it is off and toggledText the one shown while it is on.
/// </summary>
public class MessageToggle : MonoBehaviour
{
	public Toggle toggle;
	public Text text;
	public Text toggledText;
}
