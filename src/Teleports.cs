/*
 * Outside the Unity editor, Start destroys this component's whole game object straight away.
 */
using UnityEngine;

public class Teleports : MonoBehaviour {
	public GameObject triggerCreature;
	public Transform[] teleports;
	int teleportIndex = 0;

    // Use this for initialization
    public void Start () {
		if (!Application.isEditor)
			Destroy(gameObject);
	}
}
