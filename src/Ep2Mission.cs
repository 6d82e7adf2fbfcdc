using UnityEngine;
using System.Collections;

/// <summary>
/// Base for one story mission. The manager drives it in this order: UnlockMission, MissionSetup,
/// InitGUIFinished, MissionExecute each frame, then MissionExit.
/// </summary>
public abstract class Ep2Mission : Photon.MonoBehaviour
{
	public delegate void InitGUICallback(string dialogText);

	private bool componentsInitialized = false;
	private bool missionIsUnlocked;
	private bool missionActive;
	private bool hasExecuted = false;
	private bool hasExitedOnce = false;
	
	private InitGUICallback initGuiCallback;
	private string introDialogText;
	private bool canExecute = false;
	private bool isExiting = false;

	// Store a list of scripts to enable once mission is unlocked
	// UnityScript doesn't work well with editing arrays, such as registering new components, so use a List
	private System.Collections.Generic.List<Behaviour> missionComponents = new System.Collections.Generic.List<Behaviour>();
	// The key is a component that needs enabling, and the string is the method name to call to it
	private System.Collections.Generic.Dictionary<Behaviour,string> componentCallbacks = new System.Collections.Generic.Dictionary<Behaviour,string>();
	
	public float delayBeforeMissionEnd = 5f;
	
	float missionStartedTime = -1f;

	public abstract void SetupMission();
	
	public abstract void MissionStarting();
	
	public abstract void MissionUpdate();
	
	public abstract void MissionCleanup();
	
	protected Ep2Mission() : base() {}
	
	/// <summary>
	/// Registering the same behaviour twice throws, because the dictionary rejects duplicate keys.
	/// </summary>
	public void RegisterBehaviour(Behaviour c, string callback)
	{
		missionComponents.Add(c);
		componentCallbacks.Add(c, callback);
	}

	public bool MissionIsUnlocked {
		get {
			return missionIsUnlocked;
		}
		set {
			missionIsUnlocked = value;
		}
	}

	public void UnlockMission()
	{
		missionIsUnlocked = true;
		
		// Components are enabled and called back only once per unlock. RelockMission clears the
		// flag so the next unlock runs them again.
		if( ! componentsInitialized )
		{
			foreach( Behaviour c in missionComponents )
			{
				c.enabled = true;
				// The callback is optional on the receiver, so a missing method is ignored rather
				// than raising an error.
				c.SendMessage(  componentCallbacks[c], SendMessageOptions.DontRequireReceiver  );
			}
			componentsInitialized = true;
		}
	}

	/// <summary>
	/// Resets every progress flag so the mission can be unlocked and run again from scratch.
	/// </summary>
	public void RelockMission()
	{
		missionIsUnlocked = false;
		hasExitedOnce = false;
		missionActive = false;
		hasExecuted = false;
		canExecute = false;
		
		foreach(Behaviour c in missionComponents){
			c.enabled = false;
		}
		
		componentsInitialized = false;
	}

	public bool MissionIsActive {
		get {
			return missionActive;
		}
		private set {}
	}

	public bool MissionHasExecuted {
		get {
			return hasExecuted;
		}
		protected set {
			hasExecuted = value;
		}
	}

	public bool MissionHasExitedOnce {
		get {
			return hasExitedOnce;
		}
		set {
			hasExitedOnce = value;
		}
	}

	public InitGUICallback MissionInitFunction {
		get {
			return this.initGuiCallback;
		}
		set {
			this.initGuiCallback = value;
		}
	}
	
	/// <summary>
	/// The getter ignores the stored text. The stored value is still what gets passed to the intro
	/// callback and to the remote dialog.
	/// </summary>
	public string IntroDialogText
	{
		get{
			return "Temp placeholder text";
		}
		
		set{
			this.introDialogText = value;
		}
	}

	public void MissionSetup()
	{
		// Only show first mission dialog if not coming from cattle ranch. It leaves us half way through a dialog
		if(initGuiCallback != null){
			// The cattle ranch mission itself still shows its dialog when returning from the
			// ranch.
			if(!Ep2MissionManager.IsFromCattleRanch || this.GetType().ToString().Equals("CattleRanchMission")){
				this.initGuiCallback(introDialogText);
			}
		}
		SetupMission();
	}
	
	public float StartTime
	{
		get{
			return missionStartedTime;
		}
	}
	
	/// <summary>
	/// Passing false still calls MissionStarting and stamps the start time, but it leaves the
	/// mission inactive and unable to execute.
	/// </summary>
	public void InitGUIFinished(bool fin)
	{
		if(fin)
		{
			this.missionActive = true;
			canExecute = true;
		}
		
		MissionStarting();
		
		missionStartedTime = Time.time;
	}

	public void MissionExecute(){
		if (!canExecute) {
			return;
		}
		
		if(!this.hasExecuted)
		{
			this.hasExecuted = true;
		}
		MissionUpdate();

		// Holding S and P and then pressing Q skips the current mission.
		if( Input.GetKey(KeyCode.S) && Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.Q) ){
			CheatSkipMission();
		}
	}

	/// <summary>
	/// Repeated calls start only one exit coroutine, but the achievement notice fires on every
	/// call.
	/// </summary>
	public void MissionExit()
	{
		if( ! isExiting )
		{
			isExiting = true;
			StartCoroutine( MissionExitCoroutine() );
		}
		
		AchievementManager.Main.OnEp2MissionFinished( this );
	}
	
	IEnumerator MissionExitCoroutine()
	{
		// CurrentMission stays set during this delay, so the manager keeps running this mission
		// until the coroutine clears it.
		yield return new WaitForSeconds( delayBeforeMissionEnd );
		
		if(this.GetType().ToString().Equals("CattleRanchMission")){
			Ep2MissionManager.IsFromCattleRanch = true;
		} else {
			Ep2MissionManager.IsFromCattleRanch = false;
		}
		
		if(this == MarkTerritoryMission.Main)
		{
			Ep2MissionDialog.FadeToSpring();
			
			// Cleanup waits until the screen is fully black, so the spring change stays hidden
			// from the player.
			while(Ep2MissionDialog.HasFadedToBlack() == false)
			{
				yield return null;
			}
		}
		
		this.hasExitedOnce = true;
		this.missionActive = false;
		// canExecute stays true after the exit. Execution stops only because missionActive is now
		// false.
		this.canExecute = true;
		this.isExiting = false;
		// Clearing CurrentMission lets the manager pick the next mission on its next update.
		Ep2MissionManager.CurrentMission = null;
		
		this.MissionCleanup();
	}

	public bool IsExiting()
	{
		return this.isExiting;
	}
	
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		
		bool wasActive;
		
		// The writer and reader must keep the same order: unlocked first, then active.
		if( stream.isWriting )
		{
			stream.SendNext(this.missionIsUnlocked);
			stream.SendNext(this.missionActive);
		}
		else
		{
			wasActive = this.missionActive;
			this.missionIsUnlocked = (bool)stream.ReceiveNext();
			this.missionActive = (bool)stream.ReceiveNext();
			
			// Only a transition from inactive to active opens the dialog, so repeated updates with
			// the mission already active do nothing.
			if( this.missionActive && ! wasActive )
			{
				// Remotely, just start the dialog box and start executing
				// Do not call init, which starts everything locally instead of remotely
				Ep2MissionDialog.OpenRemoteDialog(this.introDialogText);
			}
		}
	}
	
	void CheatSkipMission()
	{
		// With no den chosen, a fixed den is registered so later missions have one to use.
		if(!FindDenMission.DenSelected){
			Ep2MissionManager.RegisteredDen = "DenMarker-SaddleMeadows";
		}
		if(FinalJourneyMission.Main.MissionIsActive)
		{
			// This will handle switching to isActive and stuff
			// It also triggers the music change
			FinalJourneyMission.Main.CompleteMission();
		}
		else
		{
			MissionExit();
		}
	}
}
