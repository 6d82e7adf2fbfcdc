/*
 * Awake starts a chain of coroutines. LoadFromModel waits for the XML from ChatModes, parses it,
 * may lock chat and keeps the Players or Friends category. SendNameInfo then broadcasts the local
 * wolf name by buffered RPC. Each received name joins that category, and when both sides have
 * Combu accounts it also joins the Invite as Friend category and the name map. Chat RPCs feed a
 * transcript capped at maxChatLines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Manages the phrase chat: loads the phrase categories, exchanges player names
//with the other players and keeps the chat transcript.
public class PhraseChatController : Photon.MonoBehaviour {
	public AudioClip sendSound;
	public int maxChatLines = 20;
	private bool loggedInToCombu = false; 
    /// <summary>
    /// Static and shared with PhraseChatGUI, which sets it when chat opens and closes.
    /// </summary>
    public static bool chatActive = false;
    
		
	List<string> chatLines = new List<string>();
	public string ChatTranscript { get; private set; }
	
	public List<Category> PhraseList { get; set; } //Should be private if not for controller & filler coupling

	private Category friendsCategory;
	private Category inviteCategory;
  
    /// <summary>
    /// Maps a wolf name to a Combu user name. It is filled only from senders that have a user name
    /// while the local user is logged in, and entries are removed on disconnect.
    /// </summary>
    private Dictionary<string, string> combuUsernames;

    public void Awake() {
		Debug.Log("PC: PhraseChatController.Awake");
        LoadPhrases();
	}
	
	void LoadPhrases() {
        StartCoroutine(LoadFromModel());
	}

    public Dictionary<string, string> CombuUsernames
    {
        get
        {
            return combuUsernames;
        }
    }
    
    IEnumerator LoadFromModel() {
		Debug.Log("PC: PhraseChatController.LoadFromModel");
		// Read once, so a later login doesn't add the invite category.
		loggedInToCombu = (Combu.CombuManager.localUser != null && Combu.CombuManager.localUser.authenticated);

        combuUsernames = new Dictionary<string, string>();
		
		while(!ChatModes.IsPhraseChatInit){
			yield return 0;
		}
		
		PhraseCategories model = Deserializator.Deserialize(ChatModes.PhraseChatXmlSource);
		if (!String.IsNullOrEmpty(model.KillSwitch)) {
			ChatModes.LockChat(model.KillSwitch);
		}
	
		// Copied so that adding the invite category leaves the parsed model unchanged.
		PhraseList = new List<Category>(model.Categories);
	
		foreach (Category category in PhraseList) {
			// If both names occur, the later category wins. If neither occurs, friendsCategory
			// stays null and every received name waits forever.
			if (category.Name == "Players" || category.Name == "Friends") {
			    friendsCategory = category;
			}
		}

		if (loggedInToCombu) {
			inviteCategory = new Category();
			inviteCategory.Phrases = new List<string>();
			inviteCategory.Name = "Invite as Friend";
			
			Debug.Log("PC: Adding inviteCategory to PhraseList");
			PhraseList.Add(inviteCategory);
		}
		
		StartCoroutine(SendNameInfo());
	}
	
	IEnumerator SendNameInfo() {
		if (!GlobalState.DoNetworking) {
			yield break;
		}

		while (NetworkController.GetLocalPlayer() == null) {
			yield return null;
		}

		string combuUsername = null;
		if (loggedInToCombu) {
			combuUsername = Combu.CombuManager.localUser.userName;
		}

		Debug.Log("PC: Sending name info: wolfName: " + NetworkController.GetLocalPlayer().GetPhysiology().ProperName + ", combuUsername: " + combuUsername);
		// OthersBuffered makes Photon also deliver the call to players who join later.
		photonView.RPC("ReceiveNameInfo", PhotonTargets.OthersBuffered, NetworkController.GetLocalPlayer().GetPhysiology().ProperName, combuUsername);
	}
	
	[RPC]
	public void ReceiveNameInfo(string wolfName, string combuUsername) {
		Debug.Log("PC: ReceiveNameInfo: wolfName: " + wolfName + ", combuUsername: " + combuUsername);
		// Handed to a coroutine because the RPC can arrive before friendsCategory is chosen.
		StartCoroutine(ReceiveNameInfoCoroutine(wolfName, combuUsername));
	}
	
	IEnumerator ReceiveNameInfoCoroutine(string wolfName, string combuUsername) {
		while (friendsCategory == null) {
			yield return null;
		}

		// The phrase is always wolf@user. With no user name it is e.g. "wolf@", since null
		// concatenates as empty.
		friendsCategory.AddPhrase(wolfName + "@" + combuUsername);
		
		if (combuUsername != null && loggedInToCombu) {
			string combined = wolfName + "@" + combuUsername;
			
			Debug.Log("PC: inviteCategory == null: " + (inviteCategory == null));
			if (!inviteCategory.Phrases.Contains(combined)) {
				inviteCategory.AddPhrase(combined);
			}
            
			if (!combuUsernames.ContainsKey(wolfName)) {
                combuUsernames.Add(wolfName, combuUsername);
            }
		}
	}
	
	public bool IsFriendsCategory(Category category) {
		return category == friendsCategory;
	}

	public bool IsInviteCategory(Category category) {
		return category == inviteCategory;
	}
	
	public void SendPhrase(string chatText) {
		photonView.RPC("SendChatMessage", PhotonTargets.All, NetworkController.localWolfName, chatText);
	}
	
	public void InviteFriend(string wolfName) {
		string inviterName = NetworkController.GetLocalPlayer().GetPhysiology().ProperName;
		string msg = inviterName + " invites " + wolfName + " to be friends. " + wolfName + ", check your profile when you leave the game.";
		// Throws if the wolf name has no map entry; invite phrases and map entries are added and
		// removed together.
		Combu.CombuManager.localUser.AddContact(combuUsernames[wolfName], Combu.eContactType.Request, delegate(bool success, string error)
		{
			if (success)
			{
			}
			else
			{
				Debug.LogError("Add Friend error: " + error);
			}
		});

		PhotonPlayer invitee = null;

		// If several players share the name, the last one found is invited.
		foreach (CreatureFSM creature in NetworkController.GetPlayers()) {
			if (creature.GetPhysiology().ProperName == wolfName) {
				invitee = creature.photonView.owner;
			}
		}

		if (invitee != null) {
			// Sent only to the invitee and printed locally without a name prefix, so other players
			// don't see it.
			photonView.RPC("SendChatMessage", invitee, null, msg);
			SendChatMessage(null, msg);
		}
	}
	
	public void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		foreach (CreatureFSM creature in NetworkController.GetPlayers()) {
			if (creature.photonView.ownerId != player.ID) {
				continue;
			}

			if (inviteCategory == null || inviteCategory.Phrases == null) {
				continue;
			}

			string disconnectedWolfName = creature.GetPhysiology().ProperName;
			
			// Removes the exact phrase built on receipt, then the map entry.
			if (combuUsernames.ContainsKey(disconnectedWolfName)) {
				inviteCategory.Phrases.Remove(disconnectedWolfName + "@" + combuUsernames[disconnectedWolfName]);
				combuUsernames.Remove(disconnectedWolfName);
			}
		}
	}
	
	[RPC]
	public void SendChatMessage(string name, string msg) {
		PrintLine((name != null) ? name + ": " + msg : msg, true);
	}

	public void PrintLine(string msg, bool playSound) {
		if (ChatModes.EnableSound && playSound) {
			audio.PlayOneShot(sendSound);
		}

		Print(msg);
	}
	
	private void Print(string msg) {
		chatLines.Add(msg);
		
		// Over the cap, the oldest lines go and the transcript is rebuilt. With cap 20 and 21
		// lines, one line is dropped and the remaining 20 are joined by newlines. Otherwise the
		// new line is simply appended.
		if (chatLines.Count > maxChatLines) {
			chatLines.RemoveRange(0, (chatLines.Count - maxChatLines));
			
			ChatTranscript = string.Empty;

			foreach (string line in chatLines) {
				if (ChatTranscript.Length > 0) {
					ChatTranscript += "\n";
				}

				ChatTranscript += line;
			}
		} else {
			if (ChatTranscript == null) {
				ChatTranscript = string.Empty;
			}

			if (ChatTranscript.Length > 0) {
				ChatTranscript += "\n";
			}

			ChatTranscript += msg;
		}
	}

	/// <summary>
	/// An empty or phraseless random category yields an empty string; no other category is tried.
	/// </summary>
	string GetRandomPhrase() {
		Category category = GetRandomCategory();
		if (category != null && category.Phrases != null && category.Phrases.Count > 0) {
			return category.Phrases[UnityEngine.Random.Range(0, category.Phrases.Count)].Trim();
		}
		
		return string.Empty;
	}	
	
	private Category GetRandomCategory() {
		if(PhraseList == null || PhraseList.Count == 0) {
			return null;
		}
		
		return PhraseList[UnityEngine.Random.Range(0, PhraseList.Count)];
	}
}
