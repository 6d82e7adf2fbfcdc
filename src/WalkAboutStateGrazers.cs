/*
 * Copies this object's carcass and hare spawn settings into the shared WalkaboutState. The
 * coroutine waits frame by frame until WalkaboutState.Main is set, then writes the five values
 * through its setters once and ends.
 */
using System.Collections;
using UnityEngine;

public class WalkAboutStateGrazers : MonoBehaviour {

	public float carcassForwardSpawnDistance = 20.0f;
	public float hareForwardSpawnDistance = 20.0f;
	public int percentChanceOfCarcassMission = 10;
	public int percentChanceOfHare = 30;
	public float minimumCarcassSpacing = 20.0f;

	void Awake () {
		StartCoroutine (SetParameters ());
	}

	IEnumerator SetParameters () {
		while (WalkaboutState.Main == null) {
			yield return 0;
		}
		WalkaboutState.Main.CarcassForwardSpawnDistance = carcassForwardSpawnDistance;
		WalkaboutState.Main.HareForwardSpawnDistance = hareForwardSpawnDistance;
		WalkaboutState.Main.PercentChanceOfCarcassMission = percentChanceOfCarcassMission;
		WalkaboutState.Main.PercentChanceOfHare = percentChanceOfHare;
		WalkaboutState.Main.MinimumCarcassSpacing = minimumCarcassSpacing;
		yield break;
	}
}
