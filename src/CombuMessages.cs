/*
 * Drives the in-game mail screen: after login it fetches server time, loads the first page of
 * received and sent mail, then polls both lists on a timer, turning each message into a cloned
 * toggle stacked in a scroll pane. Received and sent data pass through the same helpers, which
 * take the list, its id-to-toggle map, prototype, load-more button and pane as parameters, so each
 * list must stay in step with its map. Messages with special subjects are handled apart: pack-join
 * notices are queued for the packs controller, and pack messages are relabelled with the pack
 * name. Selecting a toggle fills the detail readout, and the composer checks its fields before
 * sending. Login must run before polling starts, and logout ends the poll loop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Combu;
using System;
using System.Collections;
using System.Collections.Generic;

//Controller for the account > messages UI.
public class CombuMessages : MonoBehaviour {
	//UI tabs: received and sent.
	public Toggle receivedToggle;
	public GameObject receivedRoot;
	/// <summary>
	/// RepositionMessageToggles resizes this pane to one line per received message, plus a row for
	/// the load-more button while it is active.
	/// </summary>
	public RectTransform receivedScrollPane;
	//ToggleGroup for the received toggles below.
	public ToggleGroup receivedToggleGroup;
	//Received toggles accessed via index in code instead of targeted by name in Inspector
	//because Inspector is unable to distinguish prefab instance toggles from scene object toggles.
	public MessageToggle[] exampleReceivedToggles;
	/// <summary>
	/// Shown only while the server reports more pages than have been loaded, and moved below the
	/// last received toggle on every relayout.
	/// </summary>
	public Button loadMoreReceivedButton;
	public Toggle sentToggle;
	public GameObject sentRoot;
	public RectTransform sentScrollPane;
	//ToggleGroup for the sent toggles below.
	public ToggleGroup sentToggleGroup;
	//Sent toggles accessed via index in code instead of targeted by name in Inspector
	//because Inspector is unable to distinguish prefab instance toggles from scene object toggles.
	public MessageToggle[] exampleSentToggles;
	public Button loadMoreSentButton;
	/// <summary>
	/// The read colour is applied to received toggles when they load as read or when they are
	/// opened; sent toggles keep the prototype's colours.
	/// </summary>
	public Color readMessageTextColor;
	public Color unreadMessageTextColor;
	//Controls for manipulating the list of messages.
	public int messagesPerPage = 10;
	/// <summary>
	/// Multi-select applies only to the received tab; switching to the sent tab hides this toggle
	/// and the delete-multiple button.
	/// </summary>
	public Toggle selectMultipleToggle;
	public Button deleteMultipleButton;
	//Message detail readout.
	public Text senderReadout;
	public Text recipientReadout;
	public Text timestampReadout;
	public Text messageReadout;
	public Button replyButton;
	public Button deleteButton;
	public Button blockButton;
	//Block (complain) dialog.
	public GameObject blockDialog;
	public Button blockYesButton;
	public Button blockNoButton;
	//Message composer.
	public InputField recipientField;
	public InputField subjectField;
	public InputField messageField;
	public Button sendButton;
	//Recipient self dialog.
	public GameObject recipientSelfDialog;
	public Button recipientSelfCloseButton;
	//Recipient not found dialog.
	public GameObject recipientNotFoundDialog;
	public Button recipientNotFoundCloseButton;
	//UI overlay shown while the network call is active.
	public GameObject loadingIndicator;
	//How long to wait between checks for new messages.
	public float timeBetweenPolls;
	//How long to wait between checks for new messages in game.
	public float timeBetweenPollsDuringPlay;
	//URL for downloading UNIX server time.
	public string timeCheckUrl;
	//The error sound to play for invalid inputs.
	public AudioClip errorSound;
	//Indicator that shows if there are unread messages.
	public Image newMessagesIndicator;
	//New message alert object.
	public GameObject newMessageAlert;
	/// <summary>
	/// Seconds of unscaled time the new-message alert stays visible after a poll sees a new first
	/// message.
	/// </summary>
	public float newMessageAlertDuration;
	//References.
	CombuAccountRoot combuAccountRoot;
	CombuLoginAndRegister loginAndRegister;
	CombuPacks packs;
	//Example toggles that are cloned to create fresh toggles.
	MessageToggle receivedTogglePrototype;
	MessageToggle sentTogglePrototype;
	//Space between message toggles in the scroll pane.
	float toggleLineHeight;
	//Polling loop flag.
	bool pollingForNewMessages;
	//Poll AFAP.
	bool pollImmediately;
	//We need to make sure the first received list load is successful before polling can start.
	bool loadedFirstReceived;
	//We need to make sure the first sent list load is successful before we try checking for join announcements.
	bool loadedFirstSent;
	//Lists of received and sent messages.
	List<Mail> receivedMessages;
	/// <summary>
	/// Both lists hold the server's newest-first order: polls insert fresh messages at the front
	/// and load-more pages append at the end, and every message id here must have a matching entry
	/// in the toggle map.
	/// </summary>
	List<Mail> sentMessages;
	//Number of pages of messages already loaded.
	int receivedPagesLoaded;
	/// <summary>
	/// Counts of pages fetched through LoadMoreMessages; that method pushes them higher when
	/// polling has grown a list past a page boundary.
	/// </summary>
	int sentPagesLoaded;
	//Dictionaries keeping track of the message toggle controls.
	Dictionary<long, MessageToggle> receivedMessageToggles;
	/// <summary>
	/// Keyed by Mail id; RepositionMessageToggles and RemoveMessageFromList index these maps
	/// directly, so an id in a list with no entry here throws.
	/// </summary>
	Dictionary<long, MessageToggle> sentMessageToggles;
	//The message currently up for viewing.
	Mail selectedMessage;
	//Flag used to signify whether or not user is in messages multi-select mode or not.
	bool selectingMultiple;
	//Array used for keeping track of messages through multi-select mode.
	List<Mail> multipleSelectedMessages;
	//Announcements that a player has joined the local user's pack.
	List<Mail> joinAnnouncements;
	//The local player's time zone offset.
	TimeSpan timeZoneOffset;
	/// <summary>
	/// Remaining alert time, set by the poll loop and counted down in Update.
	/// </summary>
	float newMessageAlertTimer;
	
	public void Awake() {
		//Find references.
		combuAccountRoot = FindObjectOfType<CombuAccountRoot>();
		loginAndRegister = FindObjectOfType<CombuLoginAndRegister>();
		packs = FindObjectOfType<CombuPacks>();
		//Allocate collections.
		receivedMessages = new List<Mail>();
		sentMessages = new List<Mail>();
		receivedMessageToggles = new Dictionary<long, MessageToggle>();
		sentMessageToggles = new Dictionary<long, MessageToggle>();
		multipleSelectedMessages = new List<Mail>();
		joinAnnouncements = new List<Mail>();
		//Setup events.
		SetupEvents();
		//Setup prototype toggles.
		receivedTogglePrototype = SetupTogglePrototype(exampleReceivedToggles);
		sentTogglePrototype = SetupTogglePrototype(exampleSentToggles);
	}
	
	void SetupEvents() {
		//Event for the tab switch toggles.
		receivedToggle.onValueChanged.AddListener(delegate(bool toggled) {
			// Showing one root and hiding the other keeps the tabs exclusive; each switch drops
			// the current selection and leaves multi-select mode.
			receivedRoot.SetActive(toggled);
			sentRoot.SetActive(!toggled);
			//Reset UI.
			SelectMessage(null);
			ToggleSelectMultiple(false);
			// Multi-select and bulk delete exist only on the received tab, so they are shown here
			// and hidden by the sent tab's listener.
			selectMultipleToggle.gameObject.SetActive(true);
			deleteMultipleButton.gameObject.SetActive(true);
			//All toggles need to be reset to defaults.
			foreach(MessageToggle messageToggle in receivedMessageToggles.Values) {
				messageToggle.toggle.isOn = false;
			}
		});
		sentToggle.onValueChanged.AddListener(delegate(bool toggled) {
			receivedRoot.SetActive(!toggled);
			sentRoot.SetActive(toggled);
			//Reset UI.
			SelectMessage(null);
			ToggleSelectMultiple(false);
			selectMultipleToggle.gameObject.SetActive(false);
			deleteMultipleButton.gameObject.SetActive(false);
			//All toggles need to be reset to defaults.
			foreach(MessageToggle messageToggle in sentMessageToggles.Values) {
				messageToggle.toggle.isOn = false;
			}
		});
		//Event for the load more buttons.
		loadMoreReceivedButton.onClick.AddListener(delegate { LoadMoreMessages(eMailList.Received, receivedMessages, receivedMessageToggles, receivedTogglePrototype, loadMoreReceivedButton, receivedScrollPane, true); });
		// The final argument picks which page counter and label style LoadMoreMessages uses: true
		// for received, false for sent.
		loadMoreSentButton.onClick.AddListener(delegate { LoadMoreMessages(eMailList.Sent, sentMessages, sentMessageToggles, sentTogglePrototype, loadMoreSentButton, sentScrollPane, false); });
		//Event for the select multiple toggle.
		selectMultipleToggle.onValueChanged.AddListener(delegate(bool toggled) { ToggleSelectMultiple(toggled); });
		//Event for the delete multiple button.
		deleteMultipleButton.onClick.AddListener(delegate { DeleteMultipleMessages(); });
		//Event for the reply button.
		replyButton.onClick.AddListener(Reply);
		//Event for the delete button.
		deleteButton.onClick.AddListener(DeleteSelectedMessage);
		//Event for the block button.
		blockButton.onClick.AddListener(delegate { blockDialog.SetActive(true); });
		// Blocking needs confirmation: the block button only opens the dialog, and this yes button
		// closes it before adding the sender to the ignore list.
		blockYesButton.onClick.AddListener(delegate {
			blockDialog.SetActive(false);
			BlockSelectedPlayer();
		});
		blockNoButton.onClick.AddListener(delegate { blockDialog.SetActive(false); });
		//Event for the send button.
		sendButton.onClick.AddListener(SendMessage);
		//Recipient self dialog close button.
		recipientSelfCloseButton.onClick.AddListener(delegate { recipientSelfDialog.SetActive(false); });
		//Recipient not found dialog close button.
		recipientNotFoundCloseButton.onClick.AddListener(delegate { recipientNotFoundDialog.SetActive(false); });
	}
	
	/// <summary>
	/// Entering or leaving multi-select always clears the single selection and any checked rows
	/// first, so the two modes never hold selections at once.
	/// </summary>
	void ToggleSelectMultiple(bool toggled) {
		SelectMessage(null);
		ClearMultipleSelection();
		selectingMultiple = toggled;
		selectMultipleToggle.isOn = toggled;
	}
	
	/// <summary>
	/// Needs at least two example toggles, because the row spacing is the vertical gap between the
	/// first and the second; the first becomes the hidden prototype and the rest are destroyed.
	/// toggleLineHeight is one shared field, so the sent examples, set up second in Awake, give the
	/// spacing used for both lists.
	/// </summary>
	MessageToggle SetupTogglePrototype(MessageToggle[] exampleToggles) {
		MessageToggle prototype = null;
		for (int i = 0; i < exampleToggles.Length; i++) {
			//Get a reference to the prototype.
			if (i == 0) {
				prototype = exampleToggles[i];
				//Get spacing between toggles.
				toggleLineHeight = exampleToggles[0].transform.localPosition.y - exampleToggles[1].transform.localPosition.y;
				//Disable this one.
				prototype.gameObject.SetActive(false);
			} else {
				//Delete remaining examples.
				Destroy(exampleToggles[i].gameObject);
			}
		}
		return prototype;
	}
	
	public void OnLogin() {
		// The work runs in a coroutine because it has to wait on the server time download.
		StartCoroutine(OnLoginCoroutine());
	}
	
	IEnumerator OnLoginCoroutine() {
		//Start with a fresh UI.
		Reset();
		//Lots of mobile devices have unreliable internet connections, so we want to build some robustness into our message download system.
		int tries = 0;
		bool succeeded = false;
		WWW timeCheckWWW = null;
		// Retries up to ten times, and only while the error is exactly "couldn't connect to host";
		// success or any other error ends the loop after that pass.
		while (!succeeded && tries < 10) {
			timeCheckWWW = new WWW(timeCheckUrl);
			yield return timeCheckWWW;
			// Example: a device clock at 14:00 and server text parsing to 12:00 give a two-hour
			// offset, which SelectMessage adds to every sendDate; any skew between the device and
			// server clocks is folded in as well.
			if (timeCheckWWW.error == null) {
				//Signal that we are done trying to download.
				succeeded = true;
				//Calculate the user's local time offset from UTC.
				timeZoneOffset = DateTime.Now - DateTime.Parse(timeCheckWWW.text);
				//Get first pages of messages.
				LoadMoreMessages(eMailList.Received, receivedMessages, receivedMessageToggles, receivedTogglePrototype, loadMoreReceivedButton, receivedScrollPane, true);
				// Both loads start at once; the poll loop started next waits on
				// loadedFirstReceived and loadedFirstSent, which these loads set when their first
				// page arrives.
				LoadMoreMessages(eMailList.Sent, sentMessages, sentMessageToggles, sentTogglePrototype, loadMoreSentButton, sentScrollPane, false);
				//Start polling for messages.
				StartCoroutine(PollForNewMessages());
			} else if (timeCheckWWW.error != "couldn't connect to host") {
				//If there was an error that isn't just a failed internet connection (probably a coding error), stop trying.
				succeeded = true;
			}
			tries++;
		}
		//Report a failed download.
		if (timeCheckWWW.error != null) {
			// Reached for any final error, including after ten failed connection attempts.
			combuAccountRoot.HandleGenericError("Error downloading server time: ", timeCheckWWW.error);
		}
	}
	
	/// <summary>
	/// Returns the screen to a blank state: it destroys every message toggle, zeroes the page
	/// counters, shows the received tab and clears the composer and dialogs, but it does not stop
	/// polling by itself.
	/// </summary>
	void Reset() {
		//Release current message lists and controls.
		receivedMessages.Clear();
		sentMessages.Clear();
		receivedPagesLoaded = 0;
		sentPagesLoaded = 0;
		// Toggles are destroyed before the maps are cleared, since afterwards the row objects
		// could no longer be reached.
		foreach(long id in receivedMessageToggles.Keys) {
			Destroy(receivedMessageToggles[id].gameObject);
		}
		receivedMessageToggles.Clear();
		foreach(long id in sentMessageToggles.Keys) {
			Destroy(sentMessageToggles[id].gameObject);
		}
		sentMessageToggles.Clear();
		//Reset toggles.
		receivedRoot.SetActive(true);
		sentRoot.SetActive(false);
		receivedToggle.isOn = true;
		sentToggle.isOn = false;
		loadMoreReceivedButton.gameObject.SetActive(false);
		loadMoreSentButton.gameObject.SetActive(false);
		//Reset UI.
		SelectMessage(null);
		selectMultipleToggle.gameObject.SetActive(true);
		deleteMultipleButton.gameObject.SetActive(true);
		ToggleSelectMultiple(false);
		blockDialog.SetActive(false);
		//Reset composer fields and colors.
		recipientField.text = string.Empty;
		combuAccountRoot.ApplyNormalColors(recipientField);
		subjectField.text = string.Empty;
		combuAccountRoot.ApplyNormalColors(subjectField);
		messageField.text = string.Empty;
		combuAccountRoot.ApplyNormalColors(messageField);
		recipientSelfDialog.SetActive(false);
		recipientNotFoundDialog.SetActive(false);
	}
	
	public void OnLogout() {
		Reset();
		//Stop polling for new messages.
		pollingForNewMessages = false;
	}
	
	//Coroutine for checking for new messages when one polling interval has elapsed.
	IEnumerator PollForNewMessages() {
		// Runs for the whole session after login; each pass waits one interval, refreshes the
		// first received page, hands over a queued join announcement, then refreshes the first
		// sent page.
		pollingForNewMessages = true;
		while (pollingForNewMessages) {
			//Reset flag.
			pollImmediately = false;
			//Wait for one polling interval to elapse.
			float pollTimer = timeBetweenPolls;
			float pollTimerDuringPlay = timeBetweenPollsDuringPlay;
			// Keeps waiting while the normal timer runs, or while a level other than 0 is loaded
			// and unpaused and the in-play timer runs; PollImmediately cuts both short. With 30
			// and 120 seconds the menu waits 30 and unpaused play waits 120, the larger of the
			// two. Unscaled time keeps counting while timeScale is 0.
			while ((pollTimer > 0 && !pollImmediately) || (Application.loadedLevel != 0 && Time.timeScale > 0 && pollTimerDuringPlay > 0 && !pollImmediately)) {
				yield return null;
				pollTimer -= Time.unscaledDeltaTime;
				pollTimerDuringPlay -= Time.unscaledDeltaTime;
			}
			//Wait until we have successfully loaded the first page of received mail.
			while (!loadedFirstReceived) {
				yield return null;
			}
			//Get any new messages.
			bool waiting = true;
			// Refetches page 1 only; AddMessages with atStart inserts the unseen messages at the
			// front of the list.
			Mail.Load(eMailList.Received, 1, messagesPerPage,
				delegate (Mail[] newMessages, int count, int pagesCount, string error) {
					waiting = false;
					if (newMessages != null) {	
						//We're going to use a bit of a heuristic here - if the list isn't empty and a message has a new id as the first item, it must be a new message.
						if (newMessages.Length > 0) {
							// Example: if the stored list starts with id 40 and page 1 now starts
							// with 41, the alert shows; an empty stored list treats any message as
							// new.
							if (receivedMessages.Count == 0 || newMessages[0].id != receivedMessages[0].id) {
								newMessageAlert.SetActive(true);
								newMessageAlertTimer = newMessageAlertDuration;
							}
						}
						AddMessages(newMessages, receivedMessages, receivedMessageToggles, receivedTogglePrototype, loadMoreReceivedButton, receivedScrollPane, true, true);
					}
				}
				);
			//Wait until the message download has completed.
			while (waiting || Application.loadedLevel != 0 && Time.timeScale > 0) {
				yield return null;
			}
			//Wait until we have successfully loaded the first page of sent mail.
			while (!loadedFirstSent) {
				yield return null;
			}
			//Check if we should join a pack.
			ProcessNextJoinAnnouncement();
			//Get any new messages.
			waiting = true;
			// The sent refresh inserts at the front with no alert; this is how a message appears
			// right after SendMessage sets pollImmediately.
			Mail.Load(eMailList.Sent, 1, messagesPerPage,
				delegate (Mail[] newMessages, int count, int pagesCount, string error) {
					waiting = false;
					if (newMessages != null) {	
						AddMessages(newMessages, sentMessages, sentMessageToggles, sentTogglePrototype, loadMoreSentButton, sentScrollPane, true, false);
					}
				}
				);
			//Wait until the message download has completed.
			while (waiting) {
				yield return null;
			}
		}
	}
	
	//Skip any wait and poll immediately.
	public void PollImmediately() {
		// Shortens only the interval wait; the loop still waits on the first-page flags and on the
		// in-play hold.
		pollImmediately = true;
	}
	
	/// <summary>
	/// Hides the button and works out the next page number. On success it bumps the counter chosen
	/// by displaySender, marks that list's first load done, shows the button again if pages remain,
	/// and appends the page.
	/// </summary>
	void LoadMoreMessages(eMailList listType, List<Mail> messages, Dictionary<long, MessageToggle> messageToggles, MessageToggle togglePrototype, Button loadMoreButton, RectTransform scrollPane, bool displaySender) {
		//Each message page is a network request, so disable the load more button until completion.
		loadMoreButton.gameObject.SetActive(false);
		//Calculate how many pages have already been displayed based on how many messages there are.
		int pagesLoaded = displaySender ? receivedPagesLoaded : sentPagesLoaded;
		// Polling can add messages without counting pages, so the counter is pushed up to match
		// the list size. Example: 10 per page, counter 1 and 25 messages: 25 >= 20 raises it to 2,
		// 25 >= 30 stops, so page 3 is requested.
		while (messages.Count >= (pagesLoaded + 1) * messagesPerPage) {
			pagesLoaded++;
		}
		//Get and add the next page of messages.
		Mail.Load(listType, pagesLoaded + 1, messagesPerPage,
			delegate (Mail[] newMessages, int count, int pagesCount, string error) {
				//Check for an error.
				if (string.IsNullOrEmpty(error)) {
					//Increment the page count.
					pagesLoaded++;
					// pagesLoaded is the captured local, so the stored counter changes only on
					// success; on error the counters stay as they were and the button stays
					// hidden.
					if (displaySender) {
						receivedPagesLoaded = pagesLoaded;
					} else {
						sentPagesLoaded = pagesLoaded;
					}
					//Signal that we have successfully loaded the first page of this list.
					if (listType == eMailList.Received) {
						loadedFirstReceived = true;
					} else if (listType == eMailList.Sent) {
						loadedFirstSent = true;
					}
					if (newMessages != null) {
						//Check if we need to show the load more button again.
						if (pagesLoaded < pagesCount) {
							// The button is activated before AddMessages so the relayout that
							// follows counts its row in the pane height.
							loadMoreButton.gameObject.SetActive(true);
						}
						//Add messages.
						AddMessages(newMessages, messages, messageToggles, togglePrototype, loadMoreButton, scrollPane, false, displaySender);
					}
				} else {
					combuAccountRoot.HandleGenericError("Error loading messages: ", error);
				}
			}
			);
	}
	
	//This can be called from both the message list and the selected message panel, so make it general to the message rather than assume it's on the selected one.
	void DeleteMessage(Mail message) {
		//Delete message.
		if (receivedMessages.Contains(message)) {
			//Remove.
			RemoveMessageFromList(message, receivedMessages, receivedMessageToggles, receivedTogglePrototype, loadMoreReceivedButton, receivedScrollPane);
		} else {
			//Remove.
			RemoveMessageFromList(message, sentMessages, sentMessageToggles, sentTogglePrototype, loadMoreSentButton, sentScrollPane);
		}
		// Any message not in the received list is treated as sent, so it must have a toggle in one
		// of the two maps. The row is removed before the server request and is not put back if the
		// request fails; the error is only reported.
		Mail.Delete(message.id,
			delegate (bool success, string error) {
				if (success) {
					//Do nothing.
				} else {
					combuAccountRoot.HandleGenericError("Delete message error: ", error);
				}
			}
			);
	}
	//Can delete from received or sent messages.
	void DeleteSelectedMessage() {
		//Delete message.
		DeleteMessage(selectedMessage);
		// Clears the readout and hides reply, delete and block; the delete button is shown only
		// when a received message is selected, so selectedMessage is set when this runs.
		SelectMessage(null);
	}
	
	void DeleteMultipleMessages() {
		//Delete the set of messages.
		if (selectingMultiple && multipleSelectedMessages.Count > 0) {
			// Runs only in multi-select mode with something checked; leaving the mode afterwards
			// empties the selection list.
			foreach(Mail message in multipleSelectedMessages) {
				DeleteMessage(message);
			}
			ToggleSelectMultiple(false);
		}
	}
	
	/// <summary>
	/// Matches by id, so a fresh Mail object from a later poll still counts as already present.
	/// </summary>
	bool HasMessage(List<Mail> messages, Mail message) {
		foreach (Mail existingMessage in messages) {
			if (existingMessage.id == message.id) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Exact subject match, used only to keep one sent-list entry per pack message subject.
	/// </summary>
	bool HasMessageWithSubject(List<Mail> messages, string subject) {
		foreach (Mail existingMessage in messages) {
			if (existingMessage.subject == subject) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Merges a page into a list and its toggle map, skipping messages whose id is already held,
	/// then lays out the whole list once. atStart inserts at the front for polls; otherwise
	/// messages are appended for load-more pages. displaySender is true for the received list and
	/// picks the From label and unread colouring.
	/// </summary>
	void AddMessages(Mail[] newMessages, List<Mail> messages, Dictionary<long, MessageToggle> messageToggles, MessageToggle togglePrototype, Button loadMoreButton, RectTransform scrollPane, bool atStart, bool displaySender) {
		//Get an array copy of the existing messages to iterate over while the original list is modified.
		Mail[] existingMessages = messages.ToArray();
		int insertIndex = 0;
		//Iterate new messages.
		for (int i = 0; i < newMessages.Length; i++) {
			Mail newMessage = newMessages[i];
			//Check for a pack message.
			bool isPackMessage = newMessage.subject.StartsWith("PACKMESSAGE8xk_Y");
			//Check for a pack joined message.
			if (newMessage.subject == "packjoined_1938s9xechwlcj-7/#(∞") {
				//If it was sent to the local user, add it to the announcements queue.
				if (newMessage.toUser.userName == CombuManager.localUser.userName) {
					//Check if it's already in there.
					bool alreadyQueued = false;
					// Join announcements never get a toggle, and ones addressed to another user
					// are dropped. Each id is queued once, and its server copy is deleted as soon
					// as it is queued, so ProcessNextJoinAnnouncement is its only consumer.
					foreach (Mail joinAnnouncement in joinAnnouncements) {
						if (joinAnnouncement.id == newMessage.id) {
							alreadyQueued = true;
						}
					}
					if (!alreadyQueued) {
						//Assume the join request is processed, so the message is removed from the server.
						joinAnnouncements.Add(newMessage);
						Mail.Delete(newMessage.id,
							delegate (bool success, string error) {
								if (success) {
									//Do nothing.
								} else {
									Debug.LogError("Error deleting join announcement: " + error);
								}
							}
							);
					}
				}
			} else {
				//HACK: Recipients get multiple copies of pack messages, so only add one.
				if (!displaySender && isPackMessage && HasMessageWithSubject(messages, newMessage.subject)) {
					//Skip all steps, continue loop.
					continue;
				}
				//Only add if the list doesn't already have it.
				if (!HasMessage(messages, newMessage)) {
					//Add.
					if (atStart) {
						// insertIndex keeps new messages in server order at the front and steps
						// past ones already held. Example: stored [C,B,A] and page [E,D,C,B]: E
						// goes to 0, D to 1, C and B move the index to 3 and 4, giving
						// [E,D,C,B,A].
						messages.Insert(insertIndex++, newMessage);
					} else {
						messages.Add(newMessage);
					}
					//Setup the UI element to represent it.
					MessageToggle toggle = Instantiate(togglePrototype) as MessageToggle;
					//Check for pack message.
					string nameToDisplay = null;
					// A pack subject carries the pack name between a fixed start offset and an end
					// marker; what follows a fixed offset past the name is the subject shown.
					string subjectToDisplay = newMessage.subject;
					if (isPackMessage) {
						//Get the pack name.
						int startIndex = 36;
						// Example: if the marker starts at index 46, the pack name is the 10
						// characters from index 36, and the shown subject begins at index 96. A
						// missing marker gives -1, and Substring then throws.
						int endIndex = subjectToDisplay.IndexOf("_PACKNAMEENDx9a9w3");
						string packName = subjectToDisplay.Substring(startIndex, endIndex - startIndex);
						//Store the real subject.
						subjectToDisplay = subjectToDisplay.Substring(86 + packName.Length);
						// Received rows still name the sending user; sent rows show the pack name
						// instead of the recipient.
						if (displaySender) {
							nameToDisplay = newMessage.fromUser.userName;
						} else {
							nameToDisplay = packName;
						}
					} else {
						//Regular message.
						if (displaySender) {
							nameToDisplay = newMessage.fromUser.userName;
						} else {
							nameToDisplay = newMessage.toUser.userName;
						}
					}
					// Example: a received message with subject Hello reads "From " plus the
					// sender's name plus ": Hello"; the toggled label copies the text so the row
					// reads the same when checked.
					toggle.text.text = (displaySender ? "From " : "To ") + nameToDisplay + ": " + subjectToDisplay;
					toggle.toggledText.text = toggle.text.text;
					//Mark unread messages.
					if (displaySender) {
						// Only received rows are coloured by read state; sent rows keep the
						// prototype colours.
						toggle.text.color = newMessage.isRead ? readMessageTextColor : unreadMessageTextColor;
						toggle.toggledText.color = toggle.text.color;
					}
					// Clones join the prototype's parent and toggle group so they scroll with the
					// list and share its group behaviour.
					toggle.transform.parent = togglePrototype.transform.parent;
					toggle.transform.localScale = togglePrototype.transform.localScale;
					//Note that toggle group is on toggle game objects and not on their parents
					toggle.toggle.group = togglePrototype.toggle.group;
					// The listener captures this message, so each row keeps pointing at its own
					// Mail; in multi-select mode it adds the message to the selection list or
					// removes it, otherwise checking shows the message and unchecking clears the
					// readout.
					toggle.toggle.onValueChanged.AddListener(delegate(bool toggled) {
						if (selectingMultiple) {
							SelectMultiple(newMessage, toggled);
						} else {
							SelectMessage(toggled ? newMessage : null);
						}
					});
					toggle.gameObject.SetActive(true);
					messageToggles.Add(newMessage.id, toggle);
				} else {
					// Counts a message that is already held so later new ones are inserted after
					// it.
					insertIndex++;
				}
			}
		}
		// A single relayout after the whole page keeps screen positions in list order.
		RepositionMessageToggles(messages, messageToggles, togglePrototype, loadMoreButton, scrollPane);
	}
	
	void ProcessNextJoinAnnouncement() {
		//Check if there is another one to process.
		if (joinAnnouncements.Count > 0) {
			Mail joinAnnouncement = joinAnnouncements[0];
			packs.PackJoined(joinAnnouncement.message, joinAnnouncement.fromUser.userName);
		}
	}
	
	//Called by packs when we've processed the last join announcement.
	public void JoinAnnouncementProcessed() {
		// Assumes the queue is not empty; RemoveAt(0) on an empty list throws.
		joinAnnouncements.RemoveAt(0);
	}
	
	//Visually removes the message, but doesn't perform the server request.
	void RemoveMessageFromList(Mail message, List<Mail> messages, Dictionary<long, MessageToggle> messageToggles, MessageToggle togglePrototype, Button loadMoreButton, RectTransform scrollPane) {
		//Remove message.
		Destroy(messageToggles[message.id].gameObject);
		messageToggles.Remove(message.id);
		messages.Remove(message);
		RepositionMessageToggles(messages, messageToggles, togglePrototype, loadMoreButton, scrollPane);
	}
	
	void RepositionMessageToggles(List<Mail> messages, Dictionary<long, MessageToggle> messageToggles, MessageToggle togglePrototype, Button loadMoreButton, RectTransform scrollPane) {
		for (int i = 0; i < messages.Count; i++) {
			MessageToggle messageToggle = messageToggles[messages[i].id];
			// Row i sits i line heights below the prototype's position, so list order is screen
			// order.
			messageToggle.transform.localPosition = togglePrototype.transform.localPosition + Vector3.down * i * toggleLineHeight;
		}
		loadMoreButton.transform.localPosition = togglePrototype.transform.localPosition + Vector3.down * messages.Count * toggleLineHeight;
		// Example: 3 messages at 30 units per line give a height of 120 while the load-more button
		// is active, since its row counts, and 90 while it is hidden.
		scrollPane.sizeDelta = new Vector2(scrollPane.sizeDelta.x, (loadMoreButton.gameObject.activeSelf ? messages.Count + 1 : messages.Count) * toggleLineHeight);
	}
	
	/// <summary>
	/// Null clears the readout. A message fills it and counts as received when addressed to the
	/// local user; in that case it must have a received toggle, and it is marked read both on its
	/// row and on the server.
	/// </summary>
	void SelectMessage(Mail message) {
		//Clear previous selection if there is one.
		if (selectedMessage != null) {
			if (receivedMessageToggles.ContainsKey(selectedMessage.id)) {
				receivedMessageToggles[selectedMessage.id].toggle.isOn = false;
			} else if (sentMessageToggles.ContainsKey(selectedMessage.id)) {
				sentMessageToggles[selectedMessage.id].toggle.isOn = false;
			}
		}
		//Select new message.
		selectedMessage = message;
		//Update readout.
		if (message != null) {
			if (message.toUser.userName == CombuManager.localUser.userName) {
				senderReadout.text = "From: " + message.fromUser.userName;
				recipientReadout.text = string.Empty;
				//Mark in received map as read.
				receivedMessageToggles[message.id].text.color = readMessageTextColor;
				receivedMessageToggles[message.id].toggledText.color = readMessageTextColor;
				//Mark as read on server.
				message.Read(delegate(bool success, string error) { });
			} else {
				senderReadout.text = string.Empty;
				recipientReadout.text = "To: " + message.toUser.userName;
			}
			// sendDate is shifted by the offset measured against server time at login.
			DateTime localTimestamp = message.sendDate + timeZoneOffset;
			timestampReadout.text = "Sent: " + localTimestamp.ToShortDateString() + " " + localTimestamp.ToShortTimeString();
			messageReadout.text = message != null ? message.message : string.Empty;
			//Only received messages can be replied to, deleted or blocked from here.
			replyButton.gameObject.SetActive(message.toUser.userName == CombuManager.localUser.userName);
			deleteButton.gameObject.SetActive(message.toUser.userName == CombuManager.localUser.userName);
			blockButton.gameObject.SetActive(message.toUser.userName == CombuManager.localUser.userName);
		} else {
			senderReadout.text = string.Empty;
			recipientReadout.text = string.Empty;
			timestampReadout.text = string.Empty;
			messageReadout.text = string.Empty;
			replyButton.gameObject.SetActive(false);
			deleteButton.gameObject.SetActive(false);
			blockButton.gameObject.SetActive(false);
		}
	}
	
	void SelectMultiple(Mail message, bool selected) {
		if (selected) {
			multipleSelectedMessages.Add(message);
		} else {
			multipleSelectedMessages.Remove(message);
		}
	}
	
	void ClearMultipleSelection() {
		// Each entry is removed before its row is unchecked; the row's listener may then try to
		// remove it again, which does nothing, and the loop still ends once the list is empty.
		while (multipleSelectedMessages.Count > 0) {
			Mail message = multipleSelectedMessages[0];
			SelectMultiple(message, false);
			if (receivedMessageToggles.ContainsKey(message.id)) {
				receivedMessageToggles[message.id].toggle.isOn = false;
			} else if (sentMessageToggles.ContainsKey(message.id)) {
				sentMessageToggles[message.id].toggle.isOn = false;
			}
		}
	}
	
	/// <summary>
	/// Fills only the recipient and a "Re:" subject, leaving the body for the user; reply is
	/// visible only for received messages, so selectedMessage is set.
	/// </summary>
	void Reply() {
		recipientField.text = selectedMessage.fromUser.userName;
		subjectField.text = "Re: " + selectedMessage.subject;
	}
	
	public void BlockSelectedPlayer() {
		// Adds the selected message's sender as an Ignore contact; it runs from the block dialog's
		// yes button once a received message is selected.
		CombuManager.localUser.AddContact(selectedMessage.fromUser.userName, eContactType.Ignore,
			delegate(bool success, string error) {
				if (success) {
					//Do nothing.
				} else {
					combuAccountRoot.HandleGenericError("Message block error: ", error);
				}
			}
		);
	}
	
	/// <summary>
	/// Checks that all three fields are filled, colouring each empty one and playing the error
	/// sound; otherwise it sends the message and clears the fields on success.
	/// </summary>
	void SendMessage() {
		//Reset fields.
		combuAccountRoot.ApplyNormalColors(recipientField);
		combuAccountRoot.ApplyNormalColors(subjectField);
		combuAccountRoot.ApplyNormalColors(messageField);
		//Check fields.
		bool valid = true;
		if (recipientField.text == string.Empty) {
			combuAccountRoot.ApplyErrorColors(recipientField);
			valid = false;
		}
		if (subjectField.text == string.Empty) {
			combuAccountRoot.ApplyErrorColors(subjectField);
			valid = false;
		}
		if (messageField.text == string.Empty) {
			combuAccountRoot.ApplyErrorColors(messageField);
			valid = false;
		}
		if (!valid) {
			// Plays through the AudioSource on this GameObject.
			audio.PlayOneShot(errorSound);
			return;
		}
		//Show network overlay.
		loadingIndicator.SetActive(true);
		//Create a mail instance.
		Mail message = new Mail();
		//Send message.
		Mail.Send(recipientField.text, subjectField.text, messageField.text, false,
			delegate (bool success, string error) {
				//Hide network overlay.
				loadingIndicator.SetActive(false);
				// Success triggers the next poll at once so the sent list picks up the new
				// message; failures map known server texts to their dialogs.
				if (success) {
					//Get the fresh messages so we can see the one we just sent.
					pollImmediately = true;
					//Reset fields.
					recipientField.text = string.Empty;
					subjectField.text = string.Empty;
					messageField.text = string.Empty;
				} else {
					//Handle specific errors.
					if (error == "You cannot send mail to yourself") {
						//Show the user the recipient self dialog.
						recipientSelfDialog.SetActive(true);
					} else if (error == "No recipients") {
						//Show the user the recipient not found dialog.
						recipientNotFoundDialog.SetActive(true);
					} else if (error == string.Empty) {
						//HACK: If there's no error message, an innocuous error message is displayed to prevent the user from suspecting that he has been blocked.
						combuAccountRoot.HandleGenericError(string.Empty, "Or the player has blocked you.");
					} else {
						combuAccountRoot.HandleGenericError("Send message error: ", error);
					}
				}
			}
		);
	}
	
	public void SendJoinPackAnnouncement(string recipientUserName, string packName) {
		// Uses the fixed subject that AddMessages recognises as a join announcement, with the pack
		// name as the body for the recipient's packs controller.
		Mail.Send(recipientUserName, "packjoined_1938s9xechwlcj-7/#(∞", packName, false,
			delegate (bool success, string error) {
				if (success) {
					//Do nothing.
				} else {
					Debug.LogError("Error sending join pack announcement: " + error);
				}
			}
		);
	}
	
	public bool HasNewReceivedMessages() {
		// Update checks this every frame to drive the unread indicator.
		foreach (Mail message in receivedMessages) {
			if (message.isRead == false) {
				return true;
			}
		}
		return false;
	}
	
	public void Update() {
		newMessagesIndicator.gameObject.SetActive(HasNewReceivedMessages());
		// The alert hides once its unscaled timer runs out, so it still expires while the game is
		// paused.
		if (newMessageAlert.activeSelf) {
			newMessageAlertTimer -= Time.unscaledDeltaTime;
			if (newMessageAlertTimer <= 0) {
				newMessageAlert.SetActive(false);
			}
		}
	}
}
