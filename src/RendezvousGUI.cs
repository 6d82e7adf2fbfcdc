using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows which family members stand inside the rendezvous circle and plays sounds as they enter or
/// leave.
/// </summary>
public class RendezvousGUI : Photon.MonoBehaviour {
	public int windowX, windowXOnPhones, windowY, windowYOnPhones, windowWidth, windowMinHeight;
	public int spaceOnTop, headingHeight, spaceBelowHeading, entryHeight;
	public int darkBackgroundWidth;
	public int spaceLeftOfStar, spaceLeftOfNoStar, starShiftDown, starWidth, starHeight, spaceBetweenStarAndName;
	public AudioClip enteredSound, exitedSound;
	
	bool displaying = false;
	Vector3 center;
	float distance;
	List<CreatureFSM> familyMembersInside;

	public void Awake() {
		familyMembersInside = new List<CreatureFSM>();
	}

	public void Start()
	{
		if(GUIScaleManager.IsPhone()) 
		{
			windowX = windowXOnPhones + (int)GUIScaleManager.GetBadgeOnPhonesShift().x;
			windowY = windowYOnPhones + (int)GUIScaleManager.GetBadgeOnPhonesShift().y;
		}
	}


	/// <summary>
	/// Set whether the GUI is displaying, the center of the black sphere
	/// that defines the rendezvous point, and the radius of the sphere.
	/// If multiplayer is enabled, it also replicates this state to all
	/// clients so they can update their GUIs appropriately.
	/// </summary>
	public void SetDisplaying(bool displaying, Vector3 center, float distance) {
		
		bool originalDisplaying = this.displaying;
		this.displaying = displaying;
		this.center = center;
		this.distance = distance;
		
		// Only a change of the shown state is replicated; moving the center or radius while
		// displayed stays local.
		if (GlobalState.DoNetworking && originalDisplaying != displaying) {		
			photonView.RPC("RemoteSetDisplaying",
				PhotonTargets.OthersBuffered,
				displaying,
				center,
				distance);
		}
	}
	
	[RPC]
	public void RemoteSetDisplaying(bool displaying, Vector3 center, float distance) {
		
		this.displaying = displaying;
		this.center = center;
		this.distance = distance;
	}

	public void Update() {
		// update signs at members of the family
		foreach(CreatureFSM familyMember in PupManager.Players) {
			UpdateStatus(familyMember);
		}
		if(PupManager.Mate != null) {
			UpdateStatus(PupManager.Mate);
		}
		foreach(PupFSM pup in PupManager.Pups) {
			if(pup != null) {
				UpdateStatus(pup);
			}
		}
		
		// play 'exit' sounds for any family members that just died
		foreach(CreatureFSM familyMember in new List<CreatureFSM>(familyMembersInside)) {
			// The null check runs before IsDead, so a destroyed member is caught by the null test.
			if(familyMember == null || familyMember.IsDead()) {
				audio.PlayOneShot(exitedSound);
				familyMembersInside.Remove(familyMember);
			}
		}
	}

	private void UpdateStatus(CreatureFSM familyMember) {
		// Distance ignores height, so the circle is a flat cylinder around center.
		bool familyMemberInsideChecker = HelperFunctions.FlatDistance(center, familyMember.transform.position) <= distance;
		if(familyMember.IsDead()) {
			// remove and play exit sound if still inside
			if(familyMembersInside.Contains(familyMember)) {
				audio.PlayOneShot(exitedSound);
				familyMembersInside.Remove(familyMember);
			}
		}
		// if entered the rendezvous circle, add to list and play sound
		else if(familyMemberInsideChecker && !familyMembersInside.Contains(familyMember)) {
			audio.PlayOneShot(enteredSound);
			familyMembersInside.Add(familyMember);
		}
		// if left the rendezvous circle, remove from list and play sound
		else if(familyMemberInsideChecker == false && familyMembersInside.Contains(familyMember)) {
			audio.PlayOneShot(exitedSound);
			familyMembersInside.Remove(familyMember);
		}
	}

	public void OnGUI() {
		GUI.matrix = GUIScaleManager.GetMatrix(true, true);
		GUI.skin = GUIScaleManager.GetSkin();
		if(displaying) {
			int numberOfSignsShowing = PupManager.Players.Count;
			if(PupManager.Mate != null) numberOfSignsShowing++;
			foreach(PupFSM pup in PupManager.Pups) {
				if(pup != null) numberOfSignsShowing++;
			}
			// Window grows by entryHeight per sign; this count must match the entries drawn in
			// WindowFunction.
			GUI.Window(23412, new Rect(windowX, windowY, windowWidth, windowMinHeight + (numberOfSignsShowing * entryHeight)), WindowFunction, string.Empty, "rendezvous_bg");
		}
	}

	private void WindowFunction(int windowID) {
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical(GUILayout.Width(darkBackgroundWidth));
		GUILayout.Space(spaceOnTop);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("At Rendezvous", "label_trebuchet_orange", GUILayout.Height(headingHeight));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(spaceBelowHeading);
		
		// create a sign for the players
		foreach(CreatureFSM familyMember in PupManager.Players) {
			DrawEntry(familyMember);
		}
		
		// create a sign for the mate, but only if this pack has one
		if(PupManager.Mate != null) {
			DrawEntry(PupManager.Mate);
		}
		
		// create a sign for each living pup
		foreach(PupFSM pup in PupManager.Pups) {
			if(pup != null) {
				DrawEntry(pup);
			}
		}

		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	private void DrawEntry(CreatureFSM familyMember) {
		string nameToDisplay = familyMember.GetPhysiology().ProperName;
		if(familyMembersInside.Contains(familyMember)) {
			GUILayout.BeginHorizontal("rendezvous_dark_bg",
			                          GUILayout.Height(entryHeight));
		}
		else {
			GUILayout.BeginHorizontal("rendezvous_dark_bg",
			                          GUILayout.Height(entryHeight));
		}
		if(familyMembersInside.Contains(familyMember)) {
			GUILayout.Space(spaceLeftOfStar);
			GUILayout.BeginVertical();
			GUILayout.Space(starShiftDown);
			GUILayout.Label(string.Empty, 
			                "rendezvous_star",
			                GUILayout.Width(starWidth),
			                GUILayout.Height(starHeight));
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.Space(spaceBetweenStarAndName);
		}
		else
			GUILayout.Space(spaceLeftOfNoStar);
		GUILayout.Label(
			nameToDisplay, 
			familyMembersInside.Contains(familyMember) ? "label_rendezvous_white" : "label_rendezvous_yellow");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
}
