/*
 * Draws a small boxed "Press ?" hint at the top of the screen, scaled by GUIScaleManager; it
 * starts disabled and draws only once enabled.
 */
using UnityEngine;

public class HelpHint : MonoBehaviour {
    public void Awake() {
        enabled = false;
    }
    public void OnGUI() {
        GUI.matrix = GUIScaleManager.GetMatrix(! GUIScaleManager.IsPhone());
        GUI.skin = GUIScaleManager.GetSkin();
        GUILayout.BeginArea(new Rect(.05f * GUIScaleManager.GetGUIWidth(), 5, 165, 45));
        GUILayout.Box("Press \"?\"\nfor control help", "plain_box");
        GUILayout.EndArea();
    }
}
