/*
 * Drives the packs tab, which lists the groups the local user owns or belongs to. From it the user
 * can create or delete a pack, add or remove members, and send a message to a pack. After login, a
 * coroutine reloads both group lists on a timer, rebuilds the pack list and refreshes whichever
 * pack dialog is open. Server actions set pollImmediately so the next round can start without
 * waiting out the timer. currentPack is the pack shown in the manage dialog when the local user
 * owns it, or in the view dialog otherwise, and every member or message action works on it. Pack
 * and member rows are cloned from hidden prototypes and kept in dictionaries keyed by pack id and
 * by user name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class CombuPacks : MonoBehaviour
{
	public GameObject dialogRoot;
	public uGUITabSwitcher tabSwitcher;
	public Button createPackButton;
	public RectTransform packScrollPane;
	public PackEntry[] examplePackEntries;
	public GameObject createPackDialog;
	public InputField createPackNameField;
	public Button createPackOKButton;
	public Button createPackBackButton;
	public GameObject packCreatedDialog;
	public Button packCreatedBackButton;
	public Button packCreatedManageButton;
	public GameObject invalidPackNameAlert;
	public GameObject packJoinedDialog;
	public Text packJoinedTitle;
	public Text packJoinedReadout;
	public Button joinedPackBackButton;
	public Button joinedPackViewButton;
	public GameObject managePackDialog;
	public Text managePackTitle;
	public Text manageLeaderReadout;
	public GameObject manageLeaderOnlineIndicator;
	public GameObject manageLeaderOfflineIndicator;
	public InputField addMemberField;
	public Button addMemberButton;
	public GameObject memberAddedDialog;
	public Text memberAddedReadout;
	public Button memberAddedCloseButton;
	public GameObject memberNotFoundDialog;
	public Text memberNotFoundReadout;
	public Button memberNotFoundCloseButton;
	public GameObject memberRemovedDialog;
	public Text memberRemovedReadout;
	public Button memberRemovedCloseButton;
	public RectTransform manageMemberScrollPane;
	public PackMemberEntry[] exampleManageMemberEntries;
	public InputField manageMessageSubjectField;
	public InputField manageMessageBodyField;
	public Button manageSendMessageButton;
	public Button deletePackButton;
	public Button manageCloseButton;
	public GameObject viewPackDialog;
	public Text viewPackTitle;
	public Text viewLeaderReadout;
	public GameObject viewLeaderOnlineIndicator;
	public GameObject viewLeaderOfflineIndicator;
	public RectTransform viewMemberScrollPane;
	public PackMemberEntry[] exampleViewMemberEntries;
	public InputField viewMessageSubjectField;
	public InputField viewMessageBodyField;
	public Button viewSendMessageButton;
	public Button viewCloseButton;
	public GameObject loadingIndicator;
	public float timeBetweenPolls;
	public AudioClip errorSound;
	
	private CombuAccountRoot combuAccountRoot;
	private CombuLoginAndRegister loginAndRegister;
	private CombuMessages messages;
	private PackEntry packEntryPrototype;
	private float packListLineHeight;
	/// <summary>
	/// Holds the owned packs followed by the packs the user is a member of, as assembled by the
	/// latest poll round. OpenJoinedPackCoroutine searches this array.
	/// </summary>
	private Combu.UserGroup[] packs;
	private Dictionary<long, PackEntry> packEntries;
	private bool pollingPacks;
	private bool pollImmediately;
	private string leaderNameOfPackJoined;
	private string packJoinedOriginalText;
	private string memberAddedOriginalText;
	private string memberRemovedOriginalText;
	private PackMemberEntry manageMemberEntryPrototype;
	private PackMemberEntry viewMemberEntryPrototype;
	private float memberListLineHeight;
	/// <summary>
	/// Member rows for whichever pack dialog is open, keyed by user name. OpenPack empties it
	/// because the manage and view dialogs clone rows from different prototypes.
	/// </summary>
	private Dictionary<string, PackMemberEntry> memberEntries;
	/// <summary>
	/// The pack shown in the open dialog. Each successful poll round replaces it with the freshly
	/// loaded object of the same id, and closing either dialog sets it to null.
	/// </summary>
	private Combu.UserGroup currentPack;
	
	public void Awake()
	{
		combuAccountRoot = FindObjectOfType<CombuAccountRoot>();
		loginAndRegister = FindObjectOfType<CombuLoginAndRegister>();
		messages = FindObjectOfType<CombuMessages>();
		
		// Switching to tab index 2 shows the dialog root again and hides every sub-dialog.
		tabSwitcher.tabSwitched += delegate(int index) {
			if (index == 2)
			{
				Reset();
			}
		};
		
		// The starting readout texts hold the placeholders [playername], [packname] and
		// [packleader]. They are saved here, before any replacement, so each dialog can be
		// refilled from the template every time.
		packJoinedOriginalText = packJoinedReadout.text;
		memberAddedOriginalText = memberAddedReadout.text;
		memberRemovedOriginalText = memberRemovedReadout.text;
		
		SetupEvents();
		SetupColumns();
	}
	
	public void Start()
	{
		Reset();
	}
	
	private void SetupColumns()
	{
		// Row spacing is the gap between the first two example entries, so each example array
		// needs at least two items. The spacing taken from the manage examples is reused for the
		// view member list.
		packListLineHeight = examplePackEntries[0].transform.localPosition.y -
		                     examplePackEntries[1].transform.localPosition.y;
		for (int columnIndex = 0; columnIndex < examplePackEntries.Length; columnIndex++)
		{
			if (columnIndex == 0)
			{
				packEntryPrototype = examplePackEntries[columnIndex];
				packEntryPrototype.gameObject.SetActive(false);
			}
			else
			{
				Destroy(examplePackEntries[columnIndex].gameObject);
			}
		}
		packEntries = new Dictionary<long, PackEntry>();
		
		memberListLineHeight = exampleManageMemberEntries[0].transform.localPosition.y -
							   exampleManageMemberEntries[1].transform.localPosition.y;
		for (int columnIndex = 0; columnIndex < exampleManageMemberEntries.Length; columnIndex++)
		{
			if (columnIndex == 0)
			{
				manageMemberEntryPrototype = exampleManageMemberEntries[columnIndex];
				manageMemberEntryPrototype.gameObject.SetActive(false);
			}
			else
			{
				Destroy(exampleManageMemberEntries[columnIndex].gameObject);
			}
		}
		for (int columnIndex = 0; columnIndex < exampleViewMemberEntries.Length; columnIndex++)
		{
			if (columnIndex == 0)
			{
				viewMemberEntryPrototype = exampleViewMemberEntries[columnIndex];
				viewMemberEntryPrototype.gameObject.SetActive(false);
			}
			else
			{
				Destroy(exampleViewMemberEntries[columnIndex].gameObject);
			}
		}
		memberEntries = new Dictionary<string, PackMemberEntry>();
	}
	
	private void SetupEvents()
	{
		createPackButton.onClick.AddListener(delegate {
			createPackNameField.text = string.Empty;
			combuAccountRoot.ApplyNormalColors(createPackNameField);
			createPackDialog.SetActive(true);
			invalidPackNameAlert.SetActive(false);
		});
		createPackOKButton.onClick.AddListener(CreatePack);
		createPackBackButton.onClick.AddListener(delegate {
			createPackDialog.SetActive(false);
		});
		packCreatedBackButton.onClick.AddListener(delegate {
			packCreatedDialog.SetActive(false);
		});
		packCreatedManageButton.onClick.AddListener(delegate {
			packCreatedDialog.SetActive(false);
			OpenPack();
		});
		joinedPackBackButton.onClick.AddListener(delegate {
			// Both buttons mark the join announcement as handled before closing the dialog. The
			// view button then waits for the joined pack to appear in the polled list.
			messages.JoinAnnouncementProcessed();
			packJoinedDialog.SetActive(false);
		});
		joinedPackViewButton.onClick.AddListener(delegate {
			messages.JoinAnnouncementProcessed();
			packJoinedDialog.SetActive(false);
			StartCoroutine(OpenJoinedPackCoroutine());
		});
		addMemberButton.onClick.AddListener(AddMember);
		memberAddedCloseButton.onClick.AddListener(delegate {
			memberAddedDialog.SetActive(false);
		});
		memberNotFoundCloseButton.onClick.AddListener(delegate {
			memberNotFoundDialog.SetActive(false);
		});
		memberRemovedCloseButton.onClick.AddListener(delegate {
			memberRemovedDialog.SetActive(false);
		});
		manageSendMessageButton.onClick.AddListener(SendMessageToPack);
		deletePackButton.onClick.AddListener(DeletePack);
		manageCloseButton.onClick.AddListener(delegate {
			currentPack = null;
			managePackDialog.SetActive(false);
		});
		viewSendMessageButton.onClick.AddListener(SendMessageToPack);
		viewCloseButton.onClick.AddListener(delegate {
			currentPack = null;
			viewPackDialog.SetActive(false);
		});
	}
	
	private void OnTabSwitched(int index)
	{
		if (index == 2)
		{
			Reset();
		}
	}
	
	private void Reset()
	{
		dialogRoot.SetActive(true);
		createPackDialog.SetActive(false);
		packCreatedDialog.SetActive(false);
		packJoinedDialog.SetActive(false);
		managePackDialog.SetActive(false);
		viewPackDialog.SetActive(false);
		invalidPackNameAlert.SetActive(false);
	}
	
	public void OnLogin()
	{
		// Destroys pack rows left from a previous login before polling restarts.
		foreach (long packId in packEntries.Keys)
		{
			Destroy(packEntries[packId].gameObject);
		}
		packEntries.Clear();
		
		StartCoroutine(PollPacksCoroutine());
	}
	
	public void OnLogout()
	{
		pollingPacks = false;
	}
	
	private IEnumerator PollPacksCoroutine()
	{
		pollingPacks = true;
		
		while (pollingPacks)
		{
			bool waiting;
			
			waiting = true;
			bool pollRoundSuccessful = true;
			// The first request loads the packs owned by the local user. A failure marks the round
			// unsuccessful so the UI is not rebuilt from it.
			Combu.UserGroup.Load(Combu.CombuManager.localUser.idLong, delegate (Combu.UserGroup[] loadedPacks, string innerError) {
				waiting = false;
				if (innerError == null || innerError == string.Empty)
				{
					packs = loadedPacks;
				}
				else
				{
					pollRoundSuccessful = false;
					Debug.LogError("Error loading own packs: " + innerError);
				}
			});
			while (waiting)
			{
				yield return null;
			}
			
			waiting = true;
			// The second request loads the packs the user is a member of and appends them after
			// the owned ones. For example, 2 owned and 3 joined packs give a 5-item array with the
			// owned packs at indexes 0 and 1.
			Combu.UserGroup.LoadMembership(Combu.CombuManager.localUser.idLong, delegate (Combu.UserGroup[] loadedPacks, string innerError) {
				waiting = false;
				if (innerError == null || innerError == string.Empty)
				{
					Combu.UserGroup[] allPacks = new Combu.UserGroup[packs.Length + loadedPacks.Length];
					for (int i = 0; i < allPacks.Length; i++)
					{
						if (i < packs.Length)
						{
							allPacks[i] = packs[i];
						}
						else
						{
							allPacks[i] = loadedPacks[i - packs.Length];
						}
					}
					packs = allPacks;
				}
				else
				{
					Debug.LogError("Error loading packs in which member: " + innerError);
					pollRoundSuccessful = false;
				}
			});
			while (waiting)
			{
				yield return null;
			}
				
			if (pollRoundSuccessful)
			{
				UpdatePackColumn(packs);
				
				// Swaps currentPack for the fresh object with the same id, so the open dialog
				// shows current members and leader state. If no loaded pack matches, or no pack is
				// open, the manage, view and pack-created dialogs are hidden.
				bool currentPackExists = false;
				foreach (Combu.UserGroup pack in packs)
				{
					if (currentPack != null && pack.id == currentPack.id)
					{
						currentPack = pack;
						currentPackExists = true;
						if (managePackDialog.activeSelf || viewPackDialog.activeSelf)
						{
							UpdateOpenPack();
						}
					}
				}
				if (!currentPackExists)
				{
					managePackDialog.SetActive(false);
					viewPackDialog.SetActive(false);
					packCreatedDialog.SetActive(false);
				}
			}

			// Keeps waiting while time remains and no immediate poll is pending. It also waits,
			// regardless of the timer, while a scene other than index 0 is loaded and time is
			// running. Unscaled time keeps the countdown going during a pause.
			float pollTimer = timeBetweenPolls;
			while (pollTimer > 0 && !pollImmediately ||
			       (Application.loadedLevel != 0) && Time.timeScale > 0)
			{
				yield return null;
				pollTimer -= Time.unscaledDeltaTime;
			}
			// The flag is cleared only after the wait. A request made while the loads were running
			// therefore ends that wait at once, as long as the scene condition allows.
			pollImmediately = false;
		}
	}
	
	/// <summary>
	/// Reconciles the pack rows with the loaded packs by id. Rows for packs that disappeared are
	/// destroyed, missing rows are cloned, and every row is placed by its index in the loaded
	/// array.
	/// </summary>
	private void UpdatePackColumn(Combu.UserGroup[] loadedPacks)
	{
		// Removals are collected first because the dictionary cannot change while its keys are
		// being enumerated.
		List<long> packIdsToDelete = new List<long>();
		foreach (long packId in packEntries.Keys)
		{
			bool foundPack = false;
			foreach (Combu.UserGroup loadedPack in loadedPacks)
			{
				if (packId == loadedPack.id)
				{
					foundPack = true;
				}
			}
			
			if (!foundPack)
			{
				Destroy(packEntries[packId].gameObject);
				packIdsToDelete.Add(packId);
			}
		}
		
		foreach (long packIdToDelete in packIdsToDelete)
		{
			packEntries.Remove(packIdToDelete);
		}
		
		for (int i = 0; i < loadedPacks.Length; i++)
		{
			Combu.UserGroup loadedPack = loadedPacks[i];
			
			bool foundPack = false;
			foreach (long packId in packEntries.Keys)
			{
				if (packId == loadedPack.id)
				{
					foundPack = true;
				}
			}
			
			if (!foundPack)
			{
				PackEntry packEntry = Instantiate(packEntryPrototype) as PackEntry;
				packEntry.transform.parent = packEntryPrototype.transform.parent;
				packEntry.transform.localScale = packEntryPrototype.transform.localScale;
				
				packEntry.nameReadout.text = loadedPack.name;
				
				packEntry.gameObject.SetActive(true);
				
				// The click handler captures the pack object from the round that created the row.
				// Later rounds refresh currentPack by matching its id.
				packEntry.button.onClick.AddListener(delegate() {
					currentPack = loadedPack;
					OpenPack();
				});
				
				packEntries.Add(loadedPack.id, packEntry);
			}
			
			PackEntry loadedPackEntry = packEntries[loadedPack.id];
			
			loadedPackEntry.transform.localPosition = packEntryPrototype.transform.localPosition +
			                                          Vector3.down * i * packListLineHeight;
		}
		// Sizes the scroll content to the row count. For example, 4 packs at a line height of 40
		// give a content height of 160.
		packScrollPane.sizeDelta = new Vector2(packScrollPane.sizeDelta.x, packEntries.Count * packListLineHeight);
	}
	
	private void CreatePack()
	{
		combuAccountRoot.ApplyNormalColors(createPackNameField);
		invalidPackNameAlert.SetActive(false);
		
		bool fieldsFilledCorrectly = true;
		// Only an empty name is rejected locally; other name checks are left to the server's
		// reply.
		if (createPackNameField.text == string.Empty)
		{
			combuAccountRoot.ApplyErrorColors(createPackNameField);
			fieldsFilledCorrectly = false;
		}		
		
		if (!fieldsFilledCorrectly)
		{
			audio.PlayOneShot(errorSound);
			return;
		}
		
		// The new pack becomes currentPack so that the pack-created dialog's manage button can
		// open it.
		currentPack = new Combu.UserGroup();
		currentPack.owner = Combu.CombuManager.localUser;
		currentPack.name = createPackNameField.text;
		
		loadingIndicator.SetActive(true);
		currentPack.Save(delegate(bool success, string error) {
			loadingIndicator.SetActive(false);
			if (success)
			{
				createPackDialog.SetActive(false);
				packCreatedDialog.SetActive(true);
				pollImmediately = true;
			}
			else
			{
				// This exact server message shows the inline invalid-name alert, and any other
				// error goes to the generic handler.
				if (error == "Invalid group name")
				{
					invalidPackNameAlert.SetActive(true);
				}
				else
				{
					combuAccountRoot.HandleGenericError("Error creating pack: ", error, false);
				}
			}
		});
	}
	
	private void DeletePack()
	{
		loadingIndicator.SetActive(true);
		currentPack.Delete(delegate(bool success, string error) {
			loadingIndicator.SetActive(false);
			if (success)
			{
				managePackDialog.SetActive(false);
				// The dialog closes and the next poll round drops the deleted pack's row.
				pollImmediately = true;
			}
			else
			{
				combuAccountRoot.HandleGenericError("Error deleting pack: ", error, false);
			}
		});
	}
	
	/// <summary>
	/// Chooses the manage dialog when the local user owns currentPack and the view dialog
	/// otherwise, then clears that dialog's fields and alerts. It destroys all member rows before
	/// rebuilding them, because the two dialogs use different row prototypes.
	/// </summary>
	private void OpenPack()
	{
		if (currentPack.idOwner == Combu.CombuManager.localUser.idLong)
		{
			managePackDialog.SetActive(true);
			addMemberField.text = string.Empty;
			combuAccountRoot.ApplyNormalColors(addMemberField);
			manageMessageSubjectField.text = string.Empty;
			combuAccountRoot.ApplyNormalColors(manageMessageSubjectField);
			manageMessageBodyField.text = string.Empty;
			combuAccountRoot.ApplyNormalColors(manageMessageBodyField);
			memberAddedDialog.SetActive(false);
			memberNotFoundDialog.SetActive(false);
			memberRemovedDialog.SetActive(false);
		}
		else
		{
			viewPackDialog.SetActive(true);
			viewMessageSubjectField.text = string.Empty;
			combuAccountRoot.ApplyNormalColors(viewMessageSubjectField);
			viewMessageBodyField.text = string.Empty;
			combuAccountRoot.ApplyNormalColors(viewMessageBodyField);
		}
		
		foreach (string memberName in memberEntries.Keys)
		{
			Destroy(memberEntries[memberName].gameObject);
		}
		memberEntries.Clear();
		
		UpdateOpenPack();
	}
	
	/// <summary>
	/// Refreshes the open dialog's title, leader name and leader online state. It then reconciles
	/// member rows by user name, the same way UpdatePackColumn does for packs. OpenPack calls it,
	/// and so does each successful poll round while a pack dialog is visible.
	/// </summary>
	private void UpdateOpenPack()
	{
		bool isLeader = (currentPack.idOwner == Combu.CombuManager.localUser.idLong);
		if (isLeader)
		{
			managePackTitle.text = currentPack.name;
			manageLeaderReadout.text = currentPack.owner.userName;
			// Any state other than Offline counts as online.
			manageLeaderOnlineIndicator.SetActive(currentPack.owner.state != UnityEngine.SocialPlatforms.UserState.Offline);
			manageLeaderOfflineIndicator.SetActive(currentPack.owner.state == UnityEngine.SocialPlatforms.UserState.Offline);
			
		}
		else
		{
			viewPackTitle.text = currentPack.name;
			viewLeaderReadout.text = currentPack.owner.userName;
			viewLeaderOnlineIndicator.SetActive(currentPack.owner.state != UnityEngine.SocialPlatforms.UserState.Offline);
			viewLeaderOfflineIndicator.SetActive(currentPack.owner.state == UnityEngine.SocialPlatforms.UserState.Offline);
		}
		
		List<string> memberNamesToDelete = new List<string>();
		foreach (string memberName in memberEntries.Keys)
		{
			bool foundMember = false;
			foreach (Combu.User member in currentPack.users)
			{
				if (memberName == member.userName)
				{
					foundMember = true;
				}
			}
			
			if (!foundMember)
			{
				Destroy(memberEntries[memberName].gameObject);
				memberNamesToDelete.Add(memberName);
			}
		}
		
		foreach (string memberNameToDelete in memberNamesToDelete)
		{
			memberEntries.Remove(memberNameToDelete);
		}
		
		for (int i = 0; i < currentPack.users.Length; i++)
		{
			Combu.User loadedMember = currentPack.users[i];
			
			bool foundMember = false;
			foreach (string memberName in memberEntries.Keys)
			{
				if (memberName == loadedMember.userName)
				{
					foundMember = true;
				}
			}
			
			PackMemberEntry memberPrototype = isLeader ? manageMemberEntryPrototype : viewMemberEntryPrototype;
			if (!foundMember)
			{
			
				PackMemberEntry memberEntry = Instantiate(memberPrototype) as PackMemberEntry;
				memberEntry.transform.parent = memberPrototype.transform.parent;
				memberEntry.transform.localScale = memberPrototype.transform.localScale;
				
				memberEntry.nameReadout.text = loadedMember.userName;
				
				memberEntry.gameObject.SetActive(true);
				
				memberEntry.removeButton.onClick.AddListener(delegate() {
					RemoveMember(loadedMember.userName);
				});
				
				// The owner sees a remove button on every row. Other users see it only on their
				// own row, which lets them leave the pack.
				memberEntry.removeButton.gameObject.SetActive(isLeader || loadedMember.userName == Combu.CombuManager.localUser.userName);
				
				memberEntries.Add(loadedMember.userName, memberEntry);
			}
			
			PackMemberEntry loadedMemberEntry = memberEntries[loadedMember.userName];
			
			// Rows follow the order of currentPack.users, each one line height lower than the row
			// before it, starting from the active dialog's prototype.
			loadedMemberEntry.transform.localPosition = memberPrototype.transform.localPosition +
			                                          Vector3.down * i * memberListLineHeight;
			
			loadedMemberEntry.offlineIndicator.gameObject.SetActive(loadedMember.state == UnityEngine.SocialPlatforms.UserState.Offline);
			loadedMemberEntry.onlineIndicator.gameObject.SetActive(loadedMember.state != UnityEngine.SocialPlatforms.UserState.Offline);
		}
		RectTransform memberScrollPane = isLeader ? manageMemberScrollPane : viewMemberScrollPane;
		memberScrollPane.sizeDelta = new Vector2(memberScrollPane.sizeDelta.x,
		                                          memberEntries.Count * memberListLineHeight);
	}
	
	private void AddMember()
	{
		combuAccountRoot.ApplyNormalColors(addMemberField);
		
		bool fieldsFilledCorrectly = true;
		if (addMemberField.text == string.Empty)
		{
			combuAccountRoot.ApplyErrorColors(addMemberField);
			fieldsFilledCorrectly = false;
		}
		
		if (!fieldsFilledCorrectly)
		{
			audio.PlayOneShot(errorSound);
			return;
		}
		
		string userName = addMemberField.text;
		
		loadingIndicator.SetActive(true);
		// Join is called with a one-name array. The typed name is captured before the callback
		// clears the field, so the callback still has it.
		currentPack.Join(new string[] {userName}, delegate(bool success, string error) {
			addMemberField.text = string.Empty;
			
			loadingIndicator.SetActive(false);
			if (success)
			{
				pollImmediately = true;
				// On success, the player name is placed into the saved template and a join
				// announcement carrying the pack name is sent to the added user.
				memberAddedReadout.text = memberAddedOriginalText.Replace("[playername]", userName);
				memberAddedDialog.SetActive(true);
				messages.SendJoinPackAnnouncement(userName, currentPack.name);
			}
			else
			{
				// Any failure both runs the generic error handler and opens the not-found dialog,
				// whatever the error was.
				combuAccountRoot.HandleGenericError("Error adding pack member: ", error, false);
				memberNotFoundDialog.SetActive(true);
			}
		});
	}
	
	/// <summary>
	/// Shows the joined-pack dialog for an incoming announcement and remembers the leader's name.
	/// OpenJoinedPackCoroutine uses that name to find the pack once the requested poll round has
	/// loaded it.
	/// </summary>
	public void PackJoined(string packName, string leaderName)
	{
		packJoinedDialog.SetActive(true);
		packJoinedTitle.text = packName;
		packJoinedReadout.text = packJoinedOriginalText.Replace("[packname]", packName).Replace("[packleader]", leaderName);
		
		leaderNameOfPackJoined = leaderName;
		
		pollImmediately = true;
	}
	
	/// <summary>
	/// Checks packs once per frame until a pack whose owner has the remembered leader name appears,
	/// then opens it. If several packs match, the last one in the array is used.
	/// </summary>
	private IEnumerator OpenJoinedPackCoroutine()
	{
		currentPack = null;
		while (currentPack == null)
		{
			foreach (Combu.UserGroup loadedPack in packs)
			{
				if (loadedPack.owner.userName == leaderNameOfPackJoined)
				{
					currentPack = loadedPack;
				}
			}
			yield return null;
		}
		OpenPack();
	}
	
	private void RemoveMember(string userName)
	{
		loadingIndicator.SetActive(true);
		// Leave is called with a one-name array. It serves both the owner removing a member and a
		// member removing themself.
		currentPack.Leave(new string[] {userName}, delegate(bool success, string error) {
			loadingIndicator.SetActive(false);
			if (success)
			{
				pollImmediately = true;
				memberRemovedReadout.text = memberRemovedOriginalText.Replace("[playername]", userName);
				memberRemovedDialog.SetActive(true);
			}
			else
			{
				combuAccountRoot.HandleGenericError("Error removing pack member: ", error, false);
			}
		});
	}
	
	private void SendMessageToPack()
	{
		// Picks the manage or view fields according to who owns currentPack, which matches the
		// dialog OpenPack chose.
		bool isLeader = (currentPack.idOwner == Combu.CombuManager.localUser.idLong);
		InputField subjectField = isLeader ? manageMessageSubjectField : viewMessageSubjectField;
		InputField bodyField = isLeader ? manageMessageBodyField : viewMessageBodyField;
		combuAccountRoot.ApplyNormalColors(subjectField);
		combuAccountRoot.ApplyNormalColors(bodyField);
		
		bool fieldsFilledCorrectly = true;
		if (subjectField.text == string.Empty)
		{
			combuAccountRoot.ApplyErrorColors(subjectField);
			fieldsFilledCorrectly = false;
		}
		if (bodyField.text == string.Empty)
		{
			combuAccountRoot.ApplyErrorColors(bodyField);
			fieldsFilledCorrectly = false;
		}
		
		if (!fieldsFilledCorrectly)
		{
			audio.PlayOneShot(errorSound);
			return;
		}
		
		loadingIndicator.SetActive(true);
		// The sent subject is built from fixed marker strings wrapped around the pack name, then
		// the current tick count zero-padded to 32 digits, then the typed subject. Because the
		// tick count has a fixed width, the typed subject always starts 32 characters after the
		// closing marker.
		Combu.Mail.SendMailToGroup(currentPack.id,
		                           "PACKMESSAGE8xk_Y_PACKNAMESTART28xlu_" +
								   currentPack.name +
								   "_PACKNAMEENDx9a9w3" +
								   DateTime.Now.Ticks.ToString("D32") +
		                           subjectField.text,
								   bodyField.text, false,
								   delegate(bool success, string error) {
			loadingIndicator.SetActive(false);
			if (success)
			{
				// Only on success does it trigger messages.PollImmediately and clear both fields,
				// so a failed send keeps the typed text.
				messages.PollImmediately();
				subjectField.text = string.Empty;
				bodyField.text = string.Empty;
			}
			else
			{
				combuAccountRoot.HandleGenericError("Error sending message to pack: ", error, false);
			}
		});
	}
}
