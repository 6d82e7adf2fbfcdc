/*
 * Drives game music as a state machine whose states are the MusicStateBase components under this
 * object, keyed by their GameObject names. Awake publishes the instance in a static field and
 * loads the saved volume. Start registers the states, hooks PlayerRest's music callback and enters
 * a default track chosen by whether the final-journey mission is active. Update advances the
 * machine each frame, and track changes are requested from the current state rather than switched
 * directly. MusicWindow builds a debug readout of current, queued and playing tracks.
 */
using UnityEngine;


public class MusicFSM : StateMachine
{
	float musicVolume;
	public static MusicFSM main;	
	MusicStateBase blipTrack = null;
	MusicStateBase blipInterrupted = null;
	float lastCheck = 0.0f;
	System.Collections.Generic.Dictionary< string, MusicStateBase > musicStates = new System.Collections.Generic.Dictionary<string, MusicStateBase>();
	Rect windowRect = new Rect(0, 0, 250, 160);
	public bool debugGUI = true;	
	System.Collections.Generic.List<string> activeList = new System.Collections.Generic.List<string>();
	
	void Awake() {
		main = this;
		
		// The 0.8 default applies when no Music Volume preference has been saved.
		SetVolume(PlayerPrefs.GetFloat("Music Volume",.8f));
		
	}
	// Use this for initialization
	void Start () {
		
		// From here on, PlayerRest music requests go through BlipTrack.
		PlayerRest.ChangeMusic = BlipTrack;
		GameObject obj = GameObject.Find("Theme-Music");
				
		// Reparenting Theme-Music before the child scan lets its MusicStateBase components be
		// registered too.
		if(obj){			
			obj.transform.parent = transform;			
		}
		
		Component[] comps = GetComponentsInChildren(typeof(MusicStateBase));
		for (int i = 0; i < comps.Length; i++)
		{
			MusicStateBase ms = (MusicStateBase)comps[i];
			// Dictionary.Add throws on a duplicate key, so two music states with the same
			// GameObject name abort the rest of Start.
			musicStates.Add(ms.gameObject.name, ms);
			
			
			ms.SetVolume(PlayerPrefs.GetFloat("Music Volume",.8f));
		}
		
		
		if(!FinalJourneyMission.Main.MissionIsActive){
			SetCurrentState( GetMusicStateByName("Exploration-Open") );
		}
		else{
			SetCurrentState( GetMusicStateByName("Final Journey") );
		}
			
		// Enter is invoked explicitly for the initial state.
		CurrentState().Enter();
		
		// Centres the 250-wide window: on a 1920-pixel screen, x = 960 - 125 = 835.
		windowRect.x = Screen.width/2 - windowRect.width/2;
		windowRect.y = 10;
	
	}
	
	// Update is called once per frame
	void Update () {
		
		UpdateFSM();
	
	}
	public void SetVolume(float newVolume){
		
		musicVolume = newVolume;
		
		// The volume is forwarded only when a state exists; Start applies it to every registered
		// state separately.
		if(CurrentState() ){
		
			((MusicStateBase)CurrentState()).SetVolume(newVolume);
		}
		
		
		// The volume is stored unless networking is on and the primary chat is disabled.
		if ( (!GlobalState.DoNetworking) || ChatModes.GetPrimaryChat() != ChatMode.Disabled ) 
		{		
			PlayerPrefs.SetFloat("Music Volume", newVolume);
		}
	}
	
	public void BlipTrack( string nm ){
		

		// An unknown name resolves to the default track, so if the default is already current this
		// also returns.
		if ( (MusicStateBase)CurrentState() == GetMusicStateByName(nm) )
		{
			return;
		}
		
		blipTrack = GetMusicStateByName(nm);
		blipInterrupted = (MusicStateBase)CurrentState();
		
		((MusicStateBase)CurrentState()).BlipTrack( blipTrack, blipInterrupted );
		
	}


	
	public float GetVolume(){
		return musicVolume;
	}
	
	public string GetCurrentTrack(){
		// None is the sentinel for no state; MusicWindow compares GetNextTrack against it.
		return CurrentState() == null ? "None" : ((MusicStateBase)CurrentState()).StateName();			
	}
	
	public string GetNextTrack(){
		return CurrentState() != null && ((MusicStateBase)CurrentState()).GetNextState() != null ? ((MusicStateBase)CurrentState()).GetNextState().StateName() : "None";			
	}
	
	protected MusicStateBase GetMusicStateByName(string mn){
		
		if( musicStates.ContainsKey(mn) ) {
			MusicStateBase state = musicStates[mn];
			return state;
			
		}
		else{
			Debug.LogWarning("Request for non-existant music state: "+mn);
			// Unknown names fall back to the default track for the current mission state, after a
			// warning.
			return GetMusicStateByName( FinalJourneyMission.Main.MissionIsActive ? "Final Journey" : "Exploration-Open" );
		}
	}
	
	
	public void ChangeMusic(string musicName, bool forceChange){
		
		MusicStateBase cs = (MusicStateBase)CurrentState();
		
		// Without a current state, including a destroyed one, the request is dropped.
		if(!cs){
			return;
		}		
		
		// The switch is delegated to the current state through RequestNextState; forceChange is
		// passed through.
		cs.RequestNextState( GetMusicStateByName(musicName), forceChange );   
		
		
		
		
	}
	
	
	public void ChangeMusic(string musicName){
		
		ChangeMusic(musicName, false);
		
	}
	
	
	public void PlayDefaultMusic(){
		if(!FinalJourneyMission.Main.MissionIsActive){
			ChangeMusic("Exploration-Open");
		}
		else{
			ChangeMusic("Final Journey");
		}
	}
	
	
	/// <summary>
	/// Counts registered states whose AudioSource is playing, recomputed on every read.
	/// </summary>
	int PlayingCount{
		get{
			int total = 0;
			foreach(System.Collections.Generic.KeyValuePair< string, MusicStateBase > kvp in musicStates){
				if(kvp.Value != null){
					if(kvp.Value.audio != null){
						if(kvp.Value.audio.isPlaying){
							total++;
						}
					}
				}
			}
			return total;
		}
	}
	
	
	System.Collections.Generic.List<string> ActiveList{
		get{
			
			// The list is updated at most once per second of game time by adding and removing
			// names, so between checks it can lag behind playback.
			if( (Time.time - lastCheck) > 1.0f ){
				foreach(System.Collections.Generic.KeyValuePair< string, MusicStateBase > kvp in musicStates){
					if(kvp.Value != null){

						if(kvp.Value.audio.isPlaying){
							if(!activeList.Contains(kvp.Key))
								activeList.Add(kvp.Key);
						}
						else{
							if(activeList.Contains(kvp.Key))
								activeList.Remove(kvp.Key);
						}
					}
				}
				lastCheck = Time.time;
			}
			return activeList;
		}
		
	}
	
	void MusicWindow( int id ){
		
		GUILayout.BeginArea( new Rect( 5, 20, windowRect.width, windowRect.height ) );
		
		MusicStateBase mState = (MusicStateBase)CurrentState();
		GUILayout.Label("Track: "+GetCurrentTrack()+", "+(mState !=null ? mState.PlayTimeLeft.ToString("0.0") : string.Empty)+"/"+(mState !=null ? mState.minPlayTime : 0) +" secs left");
		if(GetNextTrack() != "None")
			GUILayout.Label("Queued: "+GetNextTrack());
		
		int d = PlayingCount;
		// The list is shown whenever other than exactly one track plays, such as none or two
		// overlapping.
		if( d > 1 || d < 1 ){
			GUILayout.Label(PlayingCount+" active tracks");
			
			foreach(string nm in ActiveList){
				MusicStateBase.FadeState fade = musicStates[nm].Fade;
				GUILayout.Label(nm +" v:"+musicStates[nm].audio.volume.ToString( "0.#" )+ ( fade == MusicStateBase.FadeState.None ? string.Empty : ", fade:"+fade.ToString() ) );
				
			}
		}

		GUILayout.EndArea();
		// A drag rectangle far larger than the window makes the whole window draggable.
		GUI.DragWindow(new Rect(0, 0, 10000, 10000));
	}
	

}
