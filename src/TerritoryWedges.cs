/*
 * Places a wedge overlay over a territory, scaled by its radius and turned toward its left-border
 * direction, and fades each wedge by its quality.
 */
using UnityEngine;

public class TerritoryWedges : MonoBehaviour {
	public GameObject[]	 wedges;
	public float		minAlpha = 0.25f;
	
	public void SetWedges(Vector3 thePosition, Vector3 theRotation, float theRadius){
		gameObject.transform.position = new Vector3(thePosition.x, thePosition.y + 40f, thePosition.z);
		gameObject.transform.localScale = new Vector3(theRadius, gameObject.transform.localScale.y, theRadius);
		gameObject.transform.LookAt(thePosition + theRotation);
		// Only the yaw from LookAt is kept, so the overlay stays flat even when the target point
		// is higher or lower.
		gameObject.transform.eulerAngles = new Vector3(0f, gameObject.transform.eulerAngles.y, gameObject.transform.eulerAngles.z);
	}
	
	public void SetQualities(float[] qualities) {
		for (int i = 0; i < wedges.Length; i++){
			Color col = wedges[i].renderer.material.color;
			// Alpha runs from minAlpha at quality 0 to 1 at quality 1; with 0.25, a quality of 0.5
			// gives 0.625. qualities needs at least as many entries as wedges.
			wedges[i].renderer.material.color = new Color(col.r, col.g, col.b, (qualities[i] * (1f - minAlpha)) + minAlpha);
		}
	}

}
