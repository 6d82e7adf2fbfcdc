using UnityEngine;

public class SetMissionMarkerLabel : MonoBehaviour
{
	public TextMesh theLabel;
	private string theText = "mission name";

	public void Awake() {
		//ability to turn off mission markers for control purposes.
		if ( PlayerPrefs.GetInt("MissionMarkers", 0) == 0 )
		{
			Destroy(gameObject);
		}
		else
		{
			// The label takes the parent's name, so the marker must have a parent.
			setLabel( theLabel, transform.parent.name );
		}
		
	}
	public static void setLabel(TextMesh labelObj, string labelText) {
		labelObj.text = labelText;
	}
}
