/*
 * Keeps the signed-in player's friends panel in step with the Combu server and handles its
 * dialogs. After login a coroutine polls in a loop: it loads the friend list, rebuilds the
 * on-screen rows from it, then loads pending requests and shows the first one in a dialog.
 * Accepting, blocking or unfriending sets `pollImmediately` so the next poll starts without
 * waiting out its timer. Adding a friend and sending a message check their input fields first,
 * then show `loadingIndicator` until the asynchronous callback returns. While a mission is running
 * unpaused, a request dialog suspends the mission, and closing the dialog resumes it.
 */
using Combu;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class CombuFriendsList : MonoBehaviour {
  public uGUITabSwitcher tabSwitcher;

  public InputField addFriendField;
  public Button addFriendButton;

  public GameObject addingSelfAsFriendAlert;
  public GameObject miscAddFriendAlert;
  /// <summary>
  /// Seconds an add-friend alert stays visible after a failed request; `Update` counts `alertTimer`
  /// down from this value.
  /// </summary>
  public float alertDuration = 3.0f;

  public RectTransform friendScrollPane;
  /// <summary>
  /// Layout templates set up in the scene: the first becomes the hidden prototype for new rows. The
  /// first two must sit one line apart, because their gap sets `lineHeight`.
  /// </summary>
  public FriendsListEntry[] exampleFriendEntries;

  public GameObject friendRequestRoot;
  public GameObject friendRequestConfirmation;
  public Button friendRequestConfirmationOKButton;
  public GameObject friendRequestNotFound;
  public Button friendRequestNotFoundOKButton;
  public GameObject friendRequestDialog;
  public Text friendRequestNameReadout;
  public Button acceptFriendButton;
  public Button blockFriendButton;

  public GameObject messageDialog;
  public Text messageRecipientReadout;
  public InputField messageSubjectField;
  public InputField messageBodyField;
  public Button cancelMessageButton;
  public Button sendMessageButton;

  /// <summary>
  /// Seconds to wait between polls in every scene; during unpaused play the wait also lasts at
  /// least `timeBetweenPollsDuringPlay`.
  /// </summary>
  public float timeBetweenPolls;
  public float timeBetweenPollsDuringPlay;

  public GameObject loadingIndicator;

  public AudioClip errorSound;

  CombuAccountRoot combuAccountRoot;
  CombuLoginAndRegister loginAndRegister;

  FriendsListEntry friendEntryPrototype;
  Vector3 firstFriendEntryPosition;
  float lineHeight;
  /// <summary>
  /// On-screen rows keyed by friend user name, so a row is reused across polls instead of being
  /// rebuilt.
  /// </summary>
  Dictionary<string, FriendsListEntry> friendEntries;

  bool pollingContacts = false;
  /// <summary>
  /// Set by a successful accept, block or unfriend to cut short the wait between polls; the poll
  /// loop clears it after each wait.
  /// </summary>
  bool pollImmediately;

  /// <summary>
  /// The request shown in the dialog; accept and block read its user name, and their callbacks
  /// reset it to null.
  /// </summary>
  IUserProfile friendRequestInProgress = null;

  float alertTimer = 0.0f;

  bool titleGUIShown = false;

  MissionFSM missionFSM;

  /// <summary>
  /// True only when showing a request suspended the mission, so `CloseFriendRequest` resumes only
  /// what it suspended.
  /// </summary>
  bool wasPausedOnFriendRequest = false;

  public void Awake() {
    combuAccountRoot = FindObjectOfType<CombuAccountRoot>();
    loginAndRegister = FindObjectOfType<CombuLoginAndRegister>();

    // Switching to tab index 2 clears the add-friend field and hides every alert and dialog.
    tabSwitcher.tabSwitched += (int index) => {
      if( index == 2 ) {
        Reset();
      }
    };

    SetupEvents();
    SetupColumns();
  }

  public void Start() {
    Reset();
  }

  /// <summary>
  /// `missionFSM` is only looked up here, and `ProcessNextFriendRequest` and `CloseFriendRequest`
  /// use it whenever the loaded level is not 0.
  /// </summary>
  public void OnLevelWasLoaded(int level) {
    missionFSM = FindObjectOfType<MissionFSM>();
  }

  /// <summary>
  /// Derives row spacing from the two template rows. With example y values 0 and -40, `lineHeight`
  /// is 40, and row i is later placed at y = -40·i. Fewer than two templates would throw here.
  /// </summary>
  void SetupColumns() {
    firstFriendEntryPosition = exampleFriendEntries[0].transform.localPosition;
    lineHeight = exampleFriendEntries[0].transform.localPosition.y - exampleFriendEntries[1].transform.localPosition.y;
    for( int i=0; i<exampleFriendEntries.Length; i++ ) {
      if( i == 0 ) {
        friendEntryPrototype = exampleFriendEntries[i];
        friendEntryPrototype.gameObject.SetActive(false);
      }
      else {
        Destroy(exampleFriendEntries[i].gameObject);
      }
    }
    friendEntries = new Dictionary<string, FriendsListEntry>();
  }

  void SetupEvents() {
    addFriendButton.onClick.AddListener(SendFriendRequest);

    friendRequestConfirmationOKButton.onClick.AddListener(() => {
      friendRequestConfirmation.SetActive(false);
    });

    friendRequestNotFoundOKButton.onClick.AddListener(() => {
      friendRequestNotFound.SetActive(false);
    });

    acceptFriendButton.onClick.AddListener(AcceptFriendRequest);
    blockFriendButton.onClick.AddListener(BlockFriendRequest);

    cancelMessageButton.onClick.AddListener(() => {
      messageDialog.SetActive(false);
    });

    sendMessageButton.onClick.AddListener(SendMessage);
  }

  void OnTabSwitched(int index) {
    if( index == 2 ) {
      Reset();
    }
  }

  /// <summary>
  /// Returns the panel to its idle state: empty add-friend field with normal colours, no alerts,
  /// request root active with all its sub-dialogs hidden.
  /// </summary>
  void Reset() {
    addFriendField.text = string.Empty;
    combuAccountRoot.ApplyNormalColors(addFriendField);

    addingSelfAsFriendAlert.SetActive(false);
    miscAddFriendAlert.SetActive(false);

    friendRequestRoot.SetActive(true);
    friendRequestConfirmation.SetActive(false);
    friendRequestNotFound.SetActive(false);
    friendRequestDialog.SetActive(false);

    messageDialog.SetActive(false);
  }

  /// <summary>
  /// Removes the previous account's rows before polling starts, so friends of a former login never
  /// carry over.
  /// </summary>
  public void OnLogin() {
    foreach( string uniqueUser in friendEntries.Keys ) {
      Destroy( friendEntries[uniqueUser].gameObject );
    }
    friendEntries.Clear();

    StartCoroutine( PollContactsCoroutine() );
  }

  public void OnTitleGUIShown() {
    titleGUIShown = true;
  }

  /// <summary>
  /// Only clears the flag; the loop checks it at the top, so the coroutine ends after the wait it
  /// is already in.
  /// </summary>
  public void OnLogout() {
    pollingContacts = false;
  }

  /// <summary>
  /// Each pass waits for each `LoadFriends` callback in turn, so friend rows are updated before
  /// requests are checked. A failed load is logged and the pass carries on.
  /// </summary>
  IEnumerator PollContactsCoroutine() {
    pollingContacts = true;
    while( pollingContacts ) {
      bool waitingForFriends = true;
      CombuManager.localUser.LoadFriends( eContactType.Friend, (bool success) => {
        waitingForFriends = false;
        if( success ) {
          UpdateFriendColumns();
        }
        else {
          Debug.LogError("Loading friends failed");
        }
      });
      while( waitingForFriends ) {
        yield return null;
      }

      bool waitingForRequests = true;
      CombuManager.localUser.LoadFriends( eContactType.Request, (bool success) => {
        waitingForRequests = false;
        if( success ) {
          ProcessNextFriendRequest();
        }
        else {
          Debug.LogError("Loading friend requests failed");
        }
      });
      while( waitingForRequests ) {
        yield return null;
      }

      // Both timers count unscaled time, so the wait keeps running while the game is paused.
      // Example: 10 and 30 seconds give a 10-second wait in level 0 or with timeScale at zero, and
      // 30 seconds during unpaused play.
      float pollTimer = timeBetweenPolls;
      float pollTimerDuringPlay = timeBetweenPollsDuringPlay;
      // Always wait the normal poll time; while playing outside the title,
      // also wait out the poll time during play.
      while( (pollTimer > 0.0f && !pollImmediately) || 
             (Application.loadedLevel != 0 && Time.timeScale > 0.0f && pollTimerDuringPlay > 0.0f && !pollImmediately) ) {
        yield return null;
        pollTimer -= Time.unscaledDeltaTime;
        pollTimerDuringPlay -= Time.unscaledDeltaTime;
      }
      pollImmediately = false;
    }
  }

  /// <summary>
  /// Rejects an empty name with error colours and a sound before any server call. Earlier colours
  /// and alerts are cleared first so only the current attempt's result shows.
  /// </summary>
  void SendFriendRequest() {
    combuAccountRoot.ApplyNormalColors(addFriendField);
    addingSelfAsFriendAlert.SetActive(false);
    miscAddFriendAlert.SetActive(false);

    bool valid = true;
    if( addFriendField.text == string.Empty ) {
      combuAccountRoot.ApplyErrorColors(addFriendField);
      valid = false;
    }

    if( !valid ) {
      audio.PlayOneShot(errorSound);
      return;
    }

    loadingIndicator.SetActive(true);

    CombuManager.localUser.AddContact( addFriendField.text, eContactType.Request, (bool success, string error) => {
      loadingIndicator.SetActive(false);
      if( success ) {
        friendRequestConfirmation.SetActive(true);
      }
      else {
        // Known server error texts choose a specific alert by exact match; any other text goes to
        // the generic error handler. Every failure restarts the alert timer.
        if( error == "This user does not exist" ) {
          friendRequestNotFound.SetActive(true);
        }
        else if( error == "You cannot add yourself as contact" ) {
          addingSelfAsFriendAlert.SetActive(true);
        }
        else if( error == "An error occurred" ) {
          miscAddFriendAlert.SetActive(true);
        }
        else {
          combuAccountRoot.HandleGenericError("Error sending friend request: ", error, false);
        }
        alertTimer = alertDuration;
        Debug.LogError("Add Friend error: " + error);
      }
    });
  }

  void UnfriendFriend(string userName) {
    loadingIndicator.SetActive(true);

    CombuManager.localUser.RemoveContact(userName, (bool success, string error) => {
      loadingIndicator.SetActive(false);
      if( success ) {
        // The next poll, started at once, removes the row for this friend.
        pollImmediately = true;
      }
      else {
        combuAccountRoot.HandleGenericError("Remove Friend error: ", error, false);
      }
    });
  }

  /// <summary>
  /// Reconciles `friendEntries` with the loaded friends in three passes. First it destroys rows for
  /// names no longer loaded. Then it removes those keys after the loop, because the dictionary
  /// cannot change while it is being enumerated. Last it creates missing rows and places every row
  /// by its index in the friends array.
  /// </summary>
  void UpdateFriendColumns() {
    List<string> friendsToProcess = new List<string>();

    foreach( string uniqueUser in friendEntries.Keys ) {
      bool stillAFriend = false;
      foreach( IUserProfile loadedFriend in CombuManager.localUser.friends ) {
        if( uniqueUser == loadedFriend.userName ) {
          stillAFriend = true;
        }
      }

      if( !stillAFriend ) {
        Destroy( friendEntries[uniqueUser].gameObject );
        friendsToProcess.Add( uniqueUser );
      }
    }

    foreach( string friendToProcess in friendsToProcess ) {
      friendEntries.Remove( friendToProcess );
    }

    for( int i=0; i<CombuManager.localUser.friends.Length; i++ ) {
      IUserProfile loadedFriend = CombuManager.localUser.friends[i];

      bool exists = false;
      foreach( string userName in friendEntries.Keys ) {
        if( userName == loadedFriend.userName ) {
          exists = true;
        }
      }

      if( !exists ) {
        FriendsListEntry newFriend = Instantiate( friendEntryPrototype ) as FriendsListEntry;
        newFriend.transform.parent = friendEntryPrototype.transform.parent;
        newFriend.transform.localScale = friendEntryPrototype.transform.localScale;
        newFriend.nameReadout.text = loadedFriend.userName;
        newFriend.gameObject.SetActive(true);
        // `loadedFriend` is declared inside the loop, so each row's buttons capture their own
        // friend's name.
        newFriend.unfriendButton.onClick.AddListener(() => {
          UnfriendFriend( loadedFriend.userName );
        });
        newFriend.messageButton.onClick.AddListener(() => {
          OpenMessageDialog( loadedFriend.userName );
        });

        friendEntries.Add( loadedFriend.userName, newFriend );
      }

      // Position follows the server's order on every poll, so rows shift up when an earlier friend
      // is removed.
      FriendsListEntry friend = friendEntries[loadedFriend.userName];
      friend.transform.localPosition = firstFriendEntryPosition + Vector3.down * i * lineHeight;
      
      friend.offlineIndicator.gameObject.SetActive( loadedFriend.state == UserState.Offline );
      friend.onlineIndicator.gameObject.SetActive( loadedFriend.state != UserState.Offline );
    }

    // Content height matches the row count, e.g. 5 rows at 40 gives 200, so the scroll range
    // covers the list.
    friendScrollPane.sizeDelta = new Vector2( friendScrollPane.sizeDelta.x, friendEntries.Count * lineHeight );
  }

  /// <summary>
  /// Shows only the first pending request. The rest appear one per later poll, after each is
  /// answered.
  /// </summary>
  void ProcessNextFriendRequest() {
    if( CombuManager.localUser.requests.Length > 0 ) {
      friendRequestInProgress = CombuManager.localUser.requests[0];
      friendRequestDialog.SetActive(true);
      friendRequestNameReadout.text = friendRequestInProgress.userName;

      // Only in a level other than 0 with time running does the request pause play and free the
      // cursor.
      if( Application.loadedLevel != 0 && Time.timeScale > 0.0f ) {
        WindowManager.UnlockCursor();
        WindowManager.isLocked = true;
        missionFSM.RegisterEvent( MissionEvent.SuspendMission );

        wasPausedOnFriendRequest = true;
      }
    }
  }

  /// <summary>
  /// The dialog closes and play resumes before the server answers; a failure is only reported
  /// through the generic handler.
  /// </summary>
  void AcceptFriendRequest() {
    CloseFriendRequest();
    // `friendRequestInProgress` must still be set here; its callback clears it.
    CombuManager.localUser.AddContact( friendRequestInProgress.userName, eContactType.Friend, (bool success, string error ) => {
      friendRequestInProgress = null;
      if( success ) {
        pollImmediately = true;
      }
      else {
        combuAccountRoot.HandleGenericError("Friend request error: ", error, false);
      }
    });
  }

  void BlockFriendRequest() {
    CloseFriendRequest();
    // Adding the requester as an Ignore contact is what blocks them.
    CombuManager.localUser.AddContact( friendRequestInProgress.userName, eContactType.Ignore, (bool success, string error ) => {
      friendRequestInProgress = null;
      if( success ) {
        pollImmediately = true;
      }
      else {
        combuAccountRoot.HandleGenericError("Friend request block error: ", error, false);
      }
    });
  }

  void CloseFriendRequest() {
    friendRequestDialog.SetActive(false);
    if( wasPausedOnFriendRequest ) {
      WindowManager.RelockCursor();
      WindowManager.isLocked = false;
      missionFSM.RegisterEvent(MissionEvent.ResumeMission);
      wasPausedOnFriendRequest = false;
    }
  }

  /// <summary>
  /// Clears both fields and their error colours, so each message starts empty for the chosen
  /// recipient.
  /// </summary>
  void OpenMessageDialog(string userName) {
    messageDialog.SetActive(true);
    messageRecipientReadout.text = userName;
    messageSubjectField.text = string.Empty;
    combuAccountRoot.ApplyNormalColors(messageSubjectField);
    messageBodyField.text = string.Empty;
    combuAccountRoot.ApplyNormalColors(messageBodyField);
    
  }

  void SendMessage() {
    combuAccountRoot.ApplyNormalColors(messageSubjectField);
    combuAccountRoot.ApplyNormalColors(messageBodyField);

    bool valid = true;
    if( messageSubjectField.text == string.Empty ) {
      combuAccountRoot.ApplyErrorColors(messageSubjectField);
      valid = false;
    }
    if( messageBodyField.text == string.Empty ) {
      combuAccountRoot.ApplyErrorColors(messageBodyField);
      valid = false;
    }

    if( !valid ) {
      audio.PlayOneShot(errorSound);
      return;
    }

    loadingIndicator.SetActive(true);
    // The recipient comes from the readout text set in `OpenMessageDialog`. The dialog closes only
    // on success, so a failed message can be sent again.
    Mail.Send( messageRecipientReadout.text, messageSubjectField.text, messageBodyField.text, false, (bool success, string error ) => {
      loadingIndicator.SetActive(false);
      if( success ) {
        messageDialog.SetActive(false);
      }
      else {
        combuAccountRoot.HandleGenericError("Error sending message to friend: ", error, false);
      }
    });
  }

  /// <summary>
  /// `Time.deltaTime` follows timeScale, so the alert countdown stops while the game is paused.
  /// </summary>
  public void Update() {
    alertTimer -= Time.deltaTime;
    if( alertTimer <= 0.0f ) {
      addingSelfAsFriendAlert.SetActive( false );
      miscAddFriendAlert.SetActive( false );;
    }
  }
}
