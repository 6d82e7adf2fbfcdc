/*
 * Shows dialogs, alerts and tutorials whose text comes from the content array, one window at a
 * time. Each Show coroutine waits until WindowManager.isLocked is false, takes the lock, sizes the
 * window from the entry, enables the component so that OnGUI and Update run, and asks the mission
 * manager to suspend. Close undoes these steps and sends "AlertDone" or "AlertCancelled" with the
 * shown index to every registered listener. Buttons appear once buttonTimer counts down to zero,
 * and touch taps on each button are tracked across frames.
 */
using UnityEngine;
using System.Collections;

public partial class QuestAlert : MonoBehaviour {
	
	public DialogContent[] content;
	
	public int width = 550;
	public Vector2 dimensions;
	public bool showButton = true;
	public bool doGUIStuff;
	public int dialogIndex;
	private DialogContent currentDialog;
	private Rect windowRect;
	public int buttonWidth;
	public Texture2D icon;
	private int lastAlert;
	private MissionFSM missionManager;
	private float buttonTimer;
	
	public bool showTutorials = true;
	private ArrayList listeners = new ArrayList();
	
	private string playerName;

	private Rect mobileOKButtonRect;
	private bool mobileOKButtonDown;
	private int mobileOKButtonFingerId;
	private bool mobileOKButtonTapped;
	
	private Rect mobileCancelButtonRect;
	private bool mobileCancelButtonDown;
	private int mobileCancelButtonFingerId;
	private bool mobileCancelButtonTapped;

	// Use this for initialization
	public void Start () {
		missionManager = FindObjectOfType(typeof(MissionFSM)) as MissionFSM;
		lastAlert = -1;
		// Starts disabled, so no window is drawn and Update does not run until a Show coroutine
		// enables the component; lastAlert of -1 means nothing has been shown yet.
		enabled = false;
	}
	
	public bool TutorialsOn()
	{
		return showTutorials;
	}
	
	public void ShowTutorials(bool flag)
	{
		showTutorials = flag;
		// Also hands TutorialsOn to Ep2MissionManager as a delegate, so that manager can read the
		// current flag later.
		Ep2MissionManager.TutorialsOn = new Ep2MissionManager.ReturnBool(TutorialsOn);
	}

	/// <summary>
	/// Each GameObject is kept once, and repeated registrations are ignored.
	/// </summary>
	public void RegisterListener(GameObject go){
		if(!listeners.Contains(go))
			listeners.Add(go);
	}
	
	public void TellListeners(int index, bool cancelButtonPressed){
		foreach(GameObject go in listeners){
			// Destroyed listeners fail this check and are skipped, and listeners without the
			// method are tolerated.
			if(go)
				go.SendMessage((cancelButtonPressed ? "AlertCancelled" : "AlertDone"), index, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public IEnumerator ShowDialog(int index){
		// Waits while another window holds the lock; the lock is taken without a yield, so the
		// next waiting coroutine sees it as held.
		while(WindowManager.isLocked)
			yield return null;
		// An index past the end shows nothing and reports that index to listeners as done straight
		// away.
		if(index < content.Length){
			currentDialog = content[index];
			// On phones the window is centred vertically; elsewhere its top edge sits a third of
			// the way down. With a GUI 1024 wide and a width of 550, the left edge is at 237.
			if(GUIScaleManager.IsPhone())
				windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1) - width)/2, (GUIScaleManager.GetGUIHeight(true, false, 1) - currentDialog.height)/2, width, currentDialog.height);
			else
				windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1) - width)/2, GUIScaleManager.GetGUIHeight(true, false, 1)/3, width, currentDialog.height);
			showButton = true;
			enabled = true;
			WindowManager.isLocked = true;
			WindowManager.UnlockCursor();
			lastAlert = index;
			if(missionManager)
				missionManager.RegisterEvent(MissionEvent.SuspendMission);
		} else {
			TellListeners(index, false);
		}
		buttonTimer = currentDialog.delayBeforeButtons;
		
		mobileOKButtonDown = false;
		mobileCancelButtonDown = false;
		mobileOKButtonTapped = false;
		mobileCancelButtonTapped = false;
	}

	/// <summary>
	/// The name is substituted only for entry 24, in WindowFunction.
	/// </summary>
	public IEnumerator ShowDialogWithPlayerName(int index, string playerName)
	{
		this.playerName = playerName;
		yield return StartCoroutine(ShowDialog(index));
	}
	
	public IEnumerator ShowAlert(int index){
		while(WindowManager.isLocked)
			yield return null;
		currentDialog = content[index];
			if(GUIScaleManager.IsPhone())
				windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1) - width)/2, (GUIScaleManager.GetGUIHeight(true, false, 1) - currentDialog.height)/2, width, currentDialog.height);
			else
				windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1) - width)/2, GUIScaleManager.GetGUIHeight(true, false, 1)/3, width, currentDialog.height);
		// Alerts have no buttons and leave the cursor locked, so they close through the Update
		// close input or a direct call to Close.
		showButton = false;
		enabled = true;
		WindowManager.isLocked = true;
		lastAlert = index;
		if(missionManager)
			missionManager.RegisterEvent(MissionEvent.SuspendMission);
		
		mobileOKButtonDown = false;
		mobileCancelButtonDown = false;
		mobileOKButtonTapped = false;
		mobileCancelButtonTapped = false;
	}
	
	public IEnumerator ShowTutorial(int index){
		while(WindowManager.isLocked)
			yield return null;
		// The flag is read after the wait, so its value at display time decides; when it is off,
		// nothing is shown and listeners are not told.
		if(!showTutorials)
			yield break;
		currentDialog = content[index];
			if(GUIScaleManager.IsPhone())
				windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1) - width)/2, (GUIScaleManager.GetGUIHeight(true, false, 1) - currentDialog.height)/2, width, currentDialog.height);
			else
				windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1) - width)/2, GUIScaleManager.GetGUIHeight(true, false, 1)/3, width, currentDialog.height);
		showButton = true;
		enabled = true;
		WindowManager.isLocked = true;
		WindowManager.UnlockCursor();
		lastAlert = index;
		if(missionManager)
			missionManager.RegisterEvent(MissionEvent.SuspendMission);
		
		mobileOKButtonDown = false;
		mobileCancelButtonDown = false;
		mobileOKButtonTapped = false;
		mobileCancelButtonTapped = false;
	}

	public void OnGUI()
	{
		// Window rectangles in this class are laid out in the scaled GUI space that this matrix
		// sets.
		GUI.matrix = GUIScaleManager.GetMatrix(true, false, 1);
		GUI.skin = GUIScaleManager.GetSkin();
		windowRect = GUI.Window (19, windowRect, WindowFunction, string.Empty, "blank_bg");
		GUI.FocusWindow(19);
		GUI.BringWindowToFront(19);
	}
	
	/// <summary>
	/// With tellListeners false the window closes silently; otherwise the index of the last entry
	/// shown is reported.
	/// </summary>
	public void Close(bool cancelButtonPressed, bool tellListeners){
		enabled = false;
		WindowManager.isLocked = false;
		WindowManager.RelockCursor();
		if(missionManager)
			missionManager.RegisterEvent(MissionEvent.ResumeMission);
		if(tellListeners)
			TellListeners(lastAlert, cancelButtonPressed);
	}
	
	public void WindowFunction(int windowID){
		if(windowID != 19)
			return;
		GUILayout.BeginVertical("frame");
		GUILayout.Space(5f);
		GUILayout.BeginHorizontal();
		GUILayout.Space(50);
		GUILayout.Box(icon, "blank_bg", GUILayout.Height(64), GUILayout.Width(64));
		GUILayout.FlexibleSpace();
		string text = currentDialog.headingText;
		if(text != null){
			// For entry 24, "playername" in the heading and the body is replaced by the name given
			// to ShowDialogWithPlayerName.
			if(lastAlert == 24)
				text = text.Replace("playername", playerName);
			GUILayout.Label(text, "dialog_title");
		}
		GUILayout.FlexibleSpace();
		GUILayout.Box(string.Empty, "blank_bg", GUILayout.Height(64), GUILayout.Width(64));
		GUILayout.Space(50);
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
		string body = string.Empty;
		// On mobile platforms the mobile body text is used when it is set; if neither text asset
		// is set, the body is empty.
		if(Application.isMobilePlatform && currentDialog.bodyTextMobile != null) {
			body = currentDialog.bodyTextMobile.text;
		} else if(currentDialog.bodyText != null) {
			body = currentDialog.bodyText.text;
		}
		if(lastAlert == 24)
			body = body.Replace("playername", playerName);
		GUILayout.Label(body, "label_upper_left_candara");
		if(showButton){
			if(buttonTimer <= 0)
			{
				GUILayout.Space(5);
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				
				// Cancel appears only when the entry has cancel text, and Escape triggers it,
				// while Return triggers OK.
				if(currentDialog.cancelButtonText != string.Empty) {
					if (MultitouchButton(currentDialog.cancelButtonText, "button_stretchable", "button_stretchable_down", buttonWidth, (int)GUI.skin.button.fixedHeight, KeyCode.Escape, mobileCancelButtonDown, ref mobileCancelButtonRect, mobileCancelButtonTapped)) {
						Event.current.Use();
						// Using the event stops other GUI code from handling it, and clearing the
						// tap drops the touch result before closing.
						mobileCancelButtonTapped = false;
						Close(true, true);	
					}
				}
				GUILayout.Space(5);
				if ( MultitouchButton(currentDialog.buttonText, "button_stretchable", "button_stretchable_down", buttonWidth, (int) GUI.skin.button.fixedHeight, KeyCode.Return, mobileOKButtonDown, ref mobileOKButtonRect, mobileOKButtonTapped) ) {
					Event.current.Use();
					mobileOKButtonTapped = false;
					Close(false, true);	
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.Space(5);	
			} else
			{
				// Until the delay runs out, an empty gap takes the place of the button row.
				GUILayout.Space(GUI.skin.button.fixedHeight + 19);
			}
		}
		GUILayout.EndVertical();
		
	}
	
	public void Update()	{
		// Unscaled time lets the button delay run out even while Time.timeScale is zero.
		buttonTimer -= Time.unscaledDeltaTime;
		// This input closes whatever entry is open, including alerts without buttons, and reports
		// it as done.
		if(Input.GetButtonDown("Close Dialog XBox"))
		{
			Close(false, true);	
		}
		
		// Check mobile OK button
		UpdateMultitouchButton(mobileOKButtonRect, ref mobileOKButtonDown, ref mobileOKButtonFingerId, ref mobileOKButtonTapped);
		// Check mobile cancel button
		if(currentDialog.cancelButtonText != string.Empty)
			UpdateMultitouchButton(mobileCancelButtonRect, ref mobileCancelButtonDown, ref mobileCancelButtonFingerId, ref mobileCancelButtonTapped);
	}
	
	/// <summary>
	/// A tap counts only when a touch begins inside the rectangle while the button is up and the
	/// same finger lifts inside it; lifting outside only releases the button. buttonTapped is
	/// cleared first, so it stays true only until the next Update.
	/// </summary>
	private void UpdateMultitouchButton(Rect buttonRect, ref bool buttonDown, ref int fingerId, ref bool buttonTapped) {
		buttonTapped = false;
		foreach(Touch touch in Input.touches) {
			bool contains = buttonRect.Contains(GUIScaleManager.ScreenToGUIPoint(touch.position));
			// If button is not down and this touch started on the button, mark it like that
			if(!buttonDown && touch.phase == TouchPhase.Began) {
				if(contains) {
					buttonDown = true;
					fingerId = touch.fingerId;
				}
			}
			// If button is down and the finger that started on this button ended its touch on the button, button tapped
			if(buttonDown && touch.fingerId == fingerId && touch.phase == TouchPhase.Ended) {
				buttonDown = false;
				if(contains) {
					buttonTapped = true;
				}
			}
		}
	}
}
