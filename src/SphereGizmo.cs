using UnityEngine;

// A simple script for testing things like distances. Also occasionally
// can serve as a wonderful (though, "hacky") way of triggering other
// Components to make thing happen.
public class SphereGizmo : MonoBehaviour
{
	public Color gizmoColor = Color.blue;
	public float radius = 15f;

	/// <summary>
	/// Drawn only in the editor, never in builds.
	/// </summary>
	public void OnDrawGizmos()
	{
		Gizmos.color = gizmoColor;
		Gizmos.DrawSphere(transform.position, radius);
	}
}
