/*
 * Handles choosing the den and spawning the pups. Offline, accepting a den in the dialog registers
 * it directly. Online, an acceptance goes to the master as a suggestion, the master opens a vote
 * on every client and tallies the replies, and MissionUpdate decides the result. SetDenSite makes
 * the chosen den current, destroys the other registered dens, resizes its detection collider and
 * map marker, and exits the mission. InstantiatePupsInst spawns the pups once through a callback,
 * then applies either save data or a new random sex and pelt to each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FindDenMission : Ep2Mission
{
	private string latestSuggestedDenName;
	
	private bool voting;
	private string denUnderVoteName;
	private int yesVotes;
	private int noVotes;
	private bool packLeaderVotedYes;
	private bool packLeaderVotedNo;

	/// <summary>
	/// Photon IDs of players the master still expects a vote from. It is filled when a vote opens
	/// and shrinks as votes arrive or players leave.
	/// </summary>
	private List<int> waitingForVoteFromIds;
	
	private static FindDenMission main;
	
	public delegate void InstantiatePupsCallback(Vector3 spawnLoc);
	public static InstantiatePupsCallback instantiatePupsCallback;
	
	private bool denSelected;
	public static bool DenSelected
	{
		get
		{
			return Main.denSelected;
		}
		private set
		{
			Main.denSelected = value;
		}
	}
	
	public static FindDenMission Main 
	{
		get
		{
			if (FindDenMission.main == null)
			{
				FindDenMission.main = GameObject.FindObjectOfType<FindDenMission>();
			}
			
			return FindDenMission.main;
		}
	}
	
	public void OnDisable()
  	{
		FindDenMission.main = null;
	}
	
	private bool pupsInstantiated = false;
	
	/// <summary>
	/// Destroys each pup through Photon when networked and locally otherwise, empties the list and
	/// allows InstantiatePups to spawn again.
	/// </summary>
	public static void ResetPups()
	{
		Main.pupsInstantiated = false;
		foreach (PupFSM pup in PupManager.Pups)
		{
			if (!GlobalState.DoNetworking)
			{
				GameObject.Destroy(pup.gameObject);
			}
			else
			{
				PhotonNetwork.Destroy(pup.gameObject);
			}
		}
		PupManager.Pups.Clear();
	}
	
	public static void InstantiatePups(bool loadedGame)
	{
		Main.InstantiatePupsInst(loadedGame);
	}
	
	private void InstantiatePupsInst(bool loadedGame)
	{
		// The flag makes repeated calls spawn only once until ResetPups clears it.
		if (!pupsInstantiated)
		{
			pupsInstantiated = true;
			// Pups are spawned 3 units in front of the den along its forward direction.
			instantiatePupsCallback(PupManager.Den.transform.position +
				PupManager.Den.transform.TransformDirection(Vector3.forward)*3f);

			ArrayList saveData = PupManager.SaveData;
			int pupsInstantiatedForSaveData = 0;
			
			for (int i = 0; i < PupManager.Pups.Count; i++)
			{
				// Only runs when save data exists but holds fewer wolves than pups spawned. Each
				// extra is destroyed and counted for the trim below.
				if (saveData != null && i >= saveData.Count)
				{
					// If the Saved game file doesn't have enough pups according to the number
					// of journeys actually made (which would happen if a mid-journey death of
					// of a pup happened), we need to kill some of the extra spawned pups to reflect
					// that
					GameObject pupObj = PupManager.Pups[i].transform.gameObject;
					pupsInstantiatedForSaveData++;
					
					if (!GlobalState.DoNetworking)
					{
						GameObject.Destroy(pupObj);
					}
					else
					{
						PhotonNetwork.Destroy(pupObj);
					}
				}
				else
				{
					PupFSM pup = PupManager.Pups[i];
					SaveGameFacade.Wolf saveWolf = null;
					
					if (saveData != null)
					{
						saveWolf = (SaveGameFacade.Wolf)saveData[i];

						// A zero location means no saved position, so the pup keeps its spawn
						// position.
						if (saveWolf.location != Vector3.zero)
						{
							pup.GetPhysiology().transform.position = saveWolf.location;
							pup.GetPhysiology().transform.rotation = saveWolf.rotation;
						}

						pup.GetPhysiology().Health = saveWolf.health;
						pup.Weight = saveWolf.weight;
					}
					else
					{
						saveWolf = new SaveGameFacade.Wolf();
					}
					
					if (loadedGame)
					{
						pup.GetPhysiology().sex = saveWolf.sex;
					}
					else
					{
						// New games give each pup an even chance of either sex.
						pup.GetPhysiology().sex = UnityEngine.Random.value < 0.5f ? Sex.Male :  Sex.Female;
					}
					
					saveWolf.name = Lexicon.FilteredName(saveWolf.name, false,
						pup.GetPhysiology().sex == Sex.Male, pup.GetPhysiology().sex == Sex.Female);
					
					// If filtering leaves no usable name, the sex name is used.
					if (saveWolf.name == string.Empty || saveWolf.name == null)
					{
						// Final fallback
						saveWolf.name = pup.GetPhysiology().sex == Sex.Male ? "Male" : "Female";
					}
					
					// A saved weight of 0 is treated as missing, and the pup starts at the
					// training mission's start weight.
					if (saveWolf.weight == 0f)
					{
						saveWolf.weight = TrainPupsMission.Main.pupStartWeight;
					}
					pup.Weight = saveWolf.weight;
					
					pup.GetPhysiology().ProperName = saveWolf.name;
					
					if (saveWolf.name != string.Empty)
					{
						pup.name = saveWolf.name;
					}

					WolfPelts_ pup_pelts = pup.transform.GetComponentInChildren<WolfPelts_>();
					
					int pup_body_pelt = 0, pup_back_pelt = 0;
					
					Color pup_pelt_color = Color.grey;
					
					if (loadedGame &&
						saveWolf.riverCrossingStatus != null)
					{
						saveWolf.riverCrossingStatus.ApplyTo(WaterBodyManager.GetStatus(pup));
						// A pup saved while touching a river trigger is moved onto the nearer dry
						// bank so it does not load inside the water.
						if (saveWolf.riverCrossingStatus.touchedRiverTriggerSinceFixedUpdate)
						{
							pup.transform.position = WaterBodyManager.GetProjectedPositionOnBank(
								pup.transform.position,
								saveWolf.riverCrossingStatus.lastRiverTriggerTouched,
								saveWolf.riverCrossingStatus.closerNonWaterBank,
								0);
						}
					}
					
					if (loadedGame)
					{
						pup_back_pelt = saveWolf.peltIndexInPackage;
						pup_pelt_color = saveWolf.color;
					}
					else
					{
						if (GlobalState.DoNetworking == false)
						{
							WolfPelts_ back_pack_parent = PupManager.Players[0].GetComponentInChildren<WolfPelts_>();
							WolfPelts_ body_pack_parent = PupManager.Mate.GetComponentInChildren<WolfPelts_>();

							back_pack_parent.GeneratePupPelt(i, back_pack_parent, body_pack_parent,
										out pup_body_pelt, out pup_back_pelt, out pup_pelt_color);
						}
						else
						{
							int parentPack1Index, parentPack2Index;
							// With one player both parents are that player. Otherwise two distinct
							// players are picked. Example: 3 players and parentPack1Index 1 gives
							// a second draw of 0 or 1, and a draw of 1 is bumped to 2.
							if (PupManager.Players.Count == 1)
							{
								parentPack1Index = parentPack2Index = 0;
							}
							else
							{
								parentPack1Index = UnityEngine.Random.Range(0, PupManager.Players.Count);
								parentPack2Index = UnityEngine.Random.Range(0, PupManager.Players.Count-1);
								if (parentPack2Index >= parentPack1Index)
								{
									parentPack2Index++;
								}
							}
							
							WolfPelts_ back_pack_parent = PupManager.Players[parentPack1Index].
								GetComponentInChildren<WolfPelts_>();
							WolfPelts_ body_pack_parent = PupManager.Players[parentPack2Index].
								GetComponentInChildren<WolfPelts_>();
							
							back_pack_parent.GeneratePupPelt(i, back_pack_parent, body_pack_parent,
										out pup_body_pelt, out pup_back_pelt, out pup_pelt_color);
						}
					}
					
					pup_pelts.SetPeltTexture(pup_body_pelt, pup_back_pelt,
						pup.transform);
					
					pup_pelts.SetPeltColor(pup_pelt_color,
						pup.transform);
					
					// The master pushes its chosen pelt and colour so other clients match.
					if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
					{
						pup_pelts.SynchPupPeltAndColor();
					}
				}			
				// The loop's local saveData still points at the original list, so replacing
				// PupManager.SaveData here does not change later iterations.
				PupManager.SaveData = new ArrayList();
			}

			// If the save data indicates that this is the 2nd+ journey,
			// we need to determine how many pups actually need to be instantiated:
			// if a mid-journey death happened previously, there will be a missing wolf
			// save data
			
			for (int i = PupManager.Pups.Count - 1; i >= 4 - pupsInstantiatedForSaveData; i--)
			{
				// Keeps at most 4 minus the destroyed count of entries. Example: 4 spawned with 3
				// saved wolves destroys index 3, the count becomes 1, and only index 3 is removed,
				// leaving 3.
				PupManager.Pups.RemoveAt(i);
			}
		}
	}
	
	public static void DenTriggered(DenDescriptor denDescriptor)
	{
		Main.DenTriggeredInst(denDescriptor);
	}
	
	private void DenTriggeredInst(DenDescriptor denDescriptor)
	{
		// network not necessary here, because only the local player can trigger it
		if (!voting)
		{
			// No den dialog opens while a vote is running.
			ChooseDenDialog.Instantiate(
				denDescriptor.chooseDenExplanation, denDescriptor);
		}
	}
	
	public static void DenQueryAnsweredByLocal(string denName, string explanation, bool accepted)
	{
		Main.DenQueryAnsweredByLocalInst(denName, explanation, accepted);
	}
	private void DenQueryAnsweredByLocalInst(string denName, string explanation, bool accepted)
	{
		if (!GlobalState.DoNetworking)
		{
			if (accepted)
			{
				Ep2MissionManager.RegisteredDen = denName;
			}
		}
		else
		{
			if (voting)
			{
				// During a vote, the answer becomes a vote, flagged as the pack leader's when sent
				// by the master.
				photonView.RPC("MasterDenVoteGivenBySomeone", PhotonTargets.MasterClient,
					denName, accepted, PhotonNetwork.isMasterClient, PhotonNetwork.player);
			}
			else
			{
				if (accepted)
				{
					// Remembered so that when the master's vote request comes back, this client
					// votes yes for its own suggestion automatically.
					latestSuggestedDenName = denName;
					photonView.RPC("MasterDenSuggestedBySomeone", PhotonTargets.MasterClient,
						denName, explanation, PhotonNetwork.player);
				}
			}
		}
	}

	[RPC]
	public void MasterDenSuggestedBySomeone(string denName, string explanation, PhotonPlayer suggester)
	{
		// Only the first suggestion opens a vote. Later ones are ignored until VoteCompleted
		// clears voting.
		if (!voting)
		{
			voting = true;
			
			denUnderVoteName = denName;
			yesVotes = 0;
			noVotes = 0;
			packLeaderVotedYes = false;
			packLeaderVotedNo = false;
			if (waitingForVoteFromIds == null)
			{
				waitingForVoteFromIds = new List<int>();
			}
			waitingForVoteFromIds.Clear();
			// Every connected player, the master included, must vote or disconnect before the vote
			// counts as fully answered.
			foreach (PhotonPlayer player in PhotonNetwork.playerList)
			{
				waitingForVoteFromIds.Add(player.ID);
			}

			photonView.RPC("DenVoteRequestedByMaster", PhotonTargets.All,
				denName, explanation, suggester);
		}
	}
	
	[RPC]
	public void DenVoteRequestedByMaster(string denName, string explanation, PhotonPlayer suggester)
	{
		voting = true;
		// The suggester re-enters the answer handler. Because voting is now true, its acceptance
		// is sent as a yes vote.
		if (denName == latestSuggestedDenName)
		{
			latestSuggestedDenName = null;
			DenQueryAnsweredByLocalInst(denName, explanation, true);
		}
		else
		{
			// If the choose-den dialog for this same den is already open, its answer is sent as a
			// vote, so no second dialog is opened.
			if (!ChooseDenDialog.IsOpen() || ChooseDenDialog.DenName != denName)
			{
				VoteForDenDialog.Instantiate(denName, explanation);
			}
		}
	}
	
	public void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if (PhotonNetwork.isMasterClient && this.MissionIsActive && waitingForVoteFromIds != null)
		{
			// Dropping a departed player lets the vote finish without waiting for them.
			waitingForVoteFromIds.Remove(player.ID);
		}
	}

	[RPC]
	public void MasterDenVoteGivenBySomeone(string denName, bool votedYes, bool isPackLeaderVote, PhotonPlayer player)
	{
		// Tallies a reply and records whether the pack leader voted yes or no.
		waitingForVoteFromIds.Remove(player.ID);
		if (votedYes)
		{
			yesVotes++;
			if (isPackLeaderVote)
			{
				packLeaderVotedYes = true;
			}
		}
		else
		{
			noVotes++;
			if (isPackLeaderVote)
			{
				packLeaderVotedNo = true;
			}
		}
	}
	
	[RPC]
	public void VoteCompleted()
	{
		voting = false;
		VoteForDenDialog.VoteCompleted();
	}
		
	public static void SetDenSite(Den den)
	{
		Main.SetDenSiteInst(den);
	}
	
	private void SetDenSiteInst(Den den)
	{
		// The chosen den becomes the current den before every other registry entry is removed.
		PupManager.Den = den;
		
		List<Den> denClones = new List<Den>();
		foreach (Den loopDen in Den.DenRegistry)
		{
			// Null registry entries are collected too, so stale entries are removed along with the
			// other dens.
			if (loopDen != null &&
				loopDen.transform != den.transform)
			{
				denClones.Add(loopDen);
			}
			else if (loopDen == null)
			{
				denClones.Add(loopDen);
			}
		}
		
		DenSelected = true;
		
		foreach (Den loopDen in denClones)
		{
			Den.DenRegistry.Remove(loopDen);
			if (loopDen != null)
			{
				GameObject.Destroy(loopDen.gameObject);
			}
		}
		
		// trigger descriptor dimensions according to the settings for the selected den:
		// within the prefab, the dimensions are relative to the collider
		
		float colliderScaleFactor = 0f;
		
		// Collider
		
		float denDetectionRadius = den.colliderRadiusIfChosen;
		Transform den_collider = den.transform.Find("Collider");
		SphereCollider den_collider_comp = (SphereCollider)den_collider.GetComponent(typeof(SphereCollider));
		// Example: colliderRadiusIfChosen 12 and collider radius 4 gives a factor of 3. The factor
		// must be taken before the radius is overwritten below.
		colliderScaleFactor = denDetectionRadius / den_collider_comp.radius;
		
		// Map Marker
		
		Transform map_marker_trans = den.transform.Find("MapMarker");
		
		map_marker_trans.localScale *= colliderScaleFactor;
		
		den_collider_comp.radius = denDetectionRadius;
		
		// Offline or on the master, the mission is exited. If it is not active yet, it is only
		// marked as having exited once.
		if (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient)
		{
			if (this.MissionIsActive)
			{
				this.MissionExit();
			}
			else
			{
				this.MissionHasExitedOnce = true;
			}
		}
	}

	public override void SetupMission()
	{
		// Clears pups left from an earlier round before this mission starts.
		if (PupManager.Pups.Count > 0)
		{
			PupManager.ClearPuppyRegistry();
		}
	}
	
	public override void MissionStarting()
	{
	}
	
	public override void MissionUpdate ()
	{
		if (GlobalState.DoNetworking &&
			PhotonNetwork.isMasterClient &&
			voting)
		{
			// Because && binds tighter than ||, the vote ends when everyone has answered, when yes
			// outnumbers no plus pending with a yes from the leader, or on any leader no. Example:
			// 4 players, leader yes, 3 yes, 1 pending: 3 > 0 + 1, so the vote ends and the den
			// registers.
			if (waitingForVoteFromIds.Count == 0 ||
				(yesVotes > noVotes + waitingForVoteFromIds.Count &&
					packLeaderVotedYes || packLeaderVotedNo))
			{
				photonView.RPC("VoteCompleted", PhotonTargets.All);
				// A decided vote registers the den only with a yes majority that includes the
				// leader, so a leader no never registers it.
				if (yesVotes > noVotes && packLeaderVotedYes)
				{
					Ep2MissionManager.RegisteredDen = denUnderVoteName;
				}
			}
		}
	}
	
	public override void MissionCleanup()
	{
	}
	
	public override string ToString()
	{
		return "Find Den";
	}
}
