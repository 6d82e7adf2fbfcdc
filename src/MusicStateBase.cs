/*
 * Treats one audio track as a state of the music state machine: Enter fades its audio in, and Exit
 * fades it out while making the queued next track current and entering it. RequestNextState defers
 * Exit until minPlayTime has passed unless forced, and Exit cancels that pending coroutine. Both
 * fade coroutines share fadeState, so starting one makes a running fade of the other kind stop
 * touching the volume. BlipTrack inserts a non-looping track and remembers which track to resume
 * after it.
 */
using UnityEngine;
using System.Collections;

public class MusicStateBase : StateBase {

	public enum FadeState {
		None,
		In,
		Out
	}

	public float fadeInTime  = 5.0f; // secs
	public float fadeOutTime = 5.0f; // secs
	public float minPlayTime = 0.0f; // secs

	private MusicFSM mfsm;
	private MusicStateBase nextState;
	private float musicStartedTime;
	private FadeState fadeState;
	private MusicStateBase interruptedTrack;

	public float PlayTimeLeft
	{
		get
		{
			var timeLeft = minPlayTime - (Time.time - musicStartedTime);
			// For example, minPlayTime 30 with 12 s played gives 18; the result clamps at 0 once
			// exceeded and is 0 whenever minPlayTime is not positive.
			return  minPlayTime > 0.0f ? Mathf.Clamp(timeLeft, 0, 1000) : 0;
		}
	}

	public override string StateName() { return name; }

	public float TrackLength() { return audio.clip.length; }

	public FadeState Fade
	{
		get { return fadeState; }
	}

	public override void Enter () {
		mfsm = (MusicFSM) transform.parent.GetComponent (typeof (MusicFSM));
		
		if (!mfsm) {
			print ("ERROR! Could not find MusicFSM on parent GO (" + transform.parent.name + ")");
		}
		
		// Skips the fade when the stored music volume preference is 0; the fade target is the
		// state machine's current volume.
		if (PlayerPrefs.GetFloat("Music Volume", 0.8f) != 0) {
			StartCoroutine(FadeIn (mfsm.GetVolume(), fadeInTime));
		}

		musicStartedTime = Time.time;
	}

	public void SetVolume(float newvol) {
		if (newvol == 0)
			audio.Pause();
		else if (audio.volume == 0)
			audio.Play();
		audio.volume = newvol;
	}

	public float GetVolume() {
		return audio.volume;
	}

	public override void ExecuteUpdate() {
		// Auto-advances only when a non-looping, audible track has stopped on its own, a next
		// track exists and half a second has passed since it started.
		if (!audio.loop && audio.volume > 0.0f && !audio.isPlaying &&
		    nextState != null && Time.time > (musicStartedTime+0.5f)) {
			Exit ();
		}
	}

	
	IEnumerator FadeIn(float targetVolume, float fadeTime) {
		fadeState = FadeState.In;
		if (fadeTime == 0) {
			audio.volume = targetVolume;
			audio.Play ();
		}
		else {
			audio.volume = 0;
			audio.Play ();
			while (audio.volume < targetVolume && fadeState == FadeState.In) {
				// The rate is 1/fadeTime per unscaled second, so time scale has no effect; a
				// target of 0.8 with fadeTime 5 takes about 4 s.
				audio.volume += Time.unscaledDeltaTime/fadeTime;
				yield return 1;
			}
		}
		if (fadeState == FadeState.In) {
			audio.volume = targetVolume;
			fadeState = FadeState.None;
		}
	}
	
	IEnumerator FadeOut(float fadeTime) {
		fadeState = FadeState.Out;
		if (fadeTime != 0){
			float fakeVolume = audio.volume;
			while (fakeVolume > 0 && fadeState == FadeState.Out) {
				fakeVolume -= Time.unscaledDeltaTime/fadeTime;
				audio.volume = fakeVolume;
				yield return 1;
			}
		}
		
		if (fadeState == FadeState.Out) {
			audio.volume = 0;
			audio.Stop ();
			fadeState = FadeState.None;
		}
	}

	public override void Exit() {
		// We should always have a next track set up
		StopCoroutine ("ChangeMusicAfterMinPlaytime");
		StartCoroutine ("FadeOut", fadeOutTime);
		
		// Set new track
		mfsm.SetCurrentState (nextState);
		if (nextState != null) {
		
			mfsm.CurrentState ().Enter (); // Activate
		
			// Was this a blip?
			if (interruptedTrack != null) {
				// Once entered, the blip track gets the interrupted track as its own next state,
				// so it returns there when it ends.
				nextState.nextState = interruptedTrack;
				interruptedTrack = null;
			}

			nextState = null; // This track won't have anywhere to go until one is requested
		}
		else {
			Debug.LogWarning("Music state " + name + " exited with no next track setup (report this if the music seems odd, but it may not be a problem)");
		}
	}

	IEnumerator ChangeMusicAfterMinPlaytime() {
		float secsToWait = minPlayTime - (Time.time - musicStartedTime);
		if (secsToWait > 0) yield return new WaitForSeconds(secsToWait);
		Exit ();
	}

	public MusicStateBase GetNextState() {
		return nextState;
	}

	public void RequestNextState(MusicStateBase ns, bool forceChange) {
		// A request for the track already playing is ignored, leaving any pending change intact.
		if(mfsm.IsInState(ns)) {
			return;
		}
		nextState = ns;
		// We always want to stay on a track for a minimum number of seconds
		if (minPlayTime > 0.0f && !forceChange){
			StartCoroutine ("ChangeMusicAfterMinPlaytime");
		}
		else {
			Exit ();
		}
	}

	// Blip chain starts as BT-1 -> otherTrack -> ... -> BT-n -> otherTrack2
	// Becomes       BT-1 -> BT-2 -> ... -> BT-n -> BT-interrupted -> otherTrack2
	public void BlipTrack(MusicStateBase bt, MusicStateBase blipInterrupted) {
		interruptedTrack = blipInterrupted;
		// If the interrupted track already had a change queued, that queued track is resumed after
		// the blip instead.
		if (blipInterrupted.nextState != null){
			interruptedTrack = blipInterrupted.nextState;
		}
		nextState = bt;
		bt.audio.loop = false;
		Exit();
	}

	public void CancelBlip(MusicStateBase blipInterrupted) {
		if (blipInterrupted != this){
			nextState = blipInterrupted;
			Exit ();
		}
	}
}
