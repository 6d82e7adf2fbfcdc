using UnityEngine;

/// <summary>
/// A den site the player can choose. Its "Collider" child is the den's trigger; the den object
/// carries a kinematic Rigidbody so that it hears that child's trigger messages.
/// </summary>
public class DenDescriptor : Den
{
	public void OnTriggerEnter(Collider coll)
	{
		// Only while a den is still being looked for, and not over an open choice.
		if (NetworkController.IsLocalPlayer(coll.transform) &&
			FindDenMission.Main.MissionIsActive &&
			!FindDenMission.DenSelected &&
			!ChooseDenDialog.IsOpen())
		{
			FindDenMission.DenTriggered(this);
		}
	}

	/// <summary>
	/// Sent when the final journey leaves the den behind: the den's mission zones stop showing it on
	/// the compass.
	/// </summary>
	public void DisableCompass()
	{
		foreach (MissionZone zone in GetComponentsInChildren<MissionZone>())
		{
			zone.enabled = false;
		}
	}
}
