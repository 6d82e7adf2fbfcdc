/*
 * Drives a creature's legacy Animation playback, gait sound, mouth audio, head turn and dust or
 * snow particles from its mover's speed, turning and surface. Update picks a gait, plays its loop
 * or an occasional alternate, and holds that choice for the gait's lock time. An overriding
 * animation set from outside suppresses gait animations until it stops playing. Play and stop
 * calls are forwarded over Photon only when networking is on and the view is locally owned, so
 * receivers never forward them again. Mouth clips travel by name and resolve only against clips
 * registered through RegisterSoundFromState.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ParticleEntry {
    public ParticleSystem dustParticles;
    public ParticleSystem snowParticles;
    public string[] animationsWithDustOrSnow;
}

public class CreatureAnimator : Photon.MonoBehaviour {

    public Animation animationComponent;
    public AudioSource generalAudio;
    public AudioSource mouthAudio;
    public float crossFadeDuration = 0.2f;
    public float rotationSpeedThreshold = 10f;
    public float rotationSpeedDamping = 5f;
    public float gaitSoundFadeTime = 0.5f;
    public float maxHeadTurnAngle = 30f;
    public float headTurnDamping = 5f;
    /// <summary>
    /// Update walks this array in order and takes the first gait whose maxSpeed covers the current
    /// speed and whose flags fit the movement. The last entry is the fallback, so the array must
    /// not be empty.
    /// </summary>
    public Gait[] gaitsFromSlowToFast;
    public AudioClip limpyTrotSound;
    public AudioClip limpyGallopSound;
    public AudioClip limpyTrotSoundOnAsphalt;
    public AudioClip limpyGallopSoundOnAsphalt;
    public AudioClip gaitSoundInWater;
    public ParticleEntry[] particleEntries;
    public float particlesSnowThreshold;
    private CreatureMover creatureMover;
    private CreatureFSM fsm;
    private PlayerControlState playerControlState;
    private bool suspended;
    private string overridingAnimationName;
    private bool alternateAnimationsEnabled = true;
    private bool ignoreCrossFadeForNextAnimation;
    private Vector3 previousPosition;
    private Vector3 previousForward;
    private int gaitUsedIndex;
    /// <summary>
    /// This timer counts down each frame, and while it is positive the gait animation, sound and
    /// energy loss stay as they are. Resuming and starting an override zero it, so the next Update
    /// re-evaluates at once.
    /// </summary>
    private float gaitLockTimer;
    /// <summary>
    /// This value is reset to zero on suspend, resume or override start and set again at the next
    /// gait evaluation, which also runs during overrides.
    /// </summary>
    private float energyLossPerSecondFromGait;
    private float alternateAnimationTimer;
    private bool fadeOutAudio;
    /// <summary>
    /// Mouth audio arriving over the network is matched by clip name against this list only.
    /// </summary>
    private List<AudioClip> soundsFromStates;
    private bool generalAudioPaused;
    private bool mouthAudioPaused;
    private float headTurnAmount;
    private float targetHeadTurnAmount;
    private bool turnedHeadThisFrame;
    private bool isSitAnimationReverted;
    private bool playingAnimation;

    /// <summary>
    /// Every particle system is switched off up front, so nothing emits until UpdateDustAndSnow
    /// decides.
    /// </summary>
    public void Awake () {
        creatureMover = GetComponent<CreatureMover>();
        fsm = GetComponent<CreatureFSM>();
        playerControlState = GetComponent<PlayerControlState>();
        foreach (ParticleEntry particleEntry in particleEntries) {
            if (particleEntry.dustParticles != null) {
                particleEntry.dustParticles.enableEmission = false;
            }
            if (particleEntry.snowParticles != null) {
                particleEntry.snowParticles.enableEmission = false;
            }
        }
    }

    /// <summary>
    /// The list is created on the first registration, and duplicates are kept.
    /// </summary>
    public void RegisterSoundFromState (AudioClip sound) {
        if (soundsFromStates == null) {
            soundsFromStates = new List<AudioClip>();
        }
        soundsFromStates.Add(sound);
    }

    public void Start () {
        previousPosition = transform.position;
        if (animationComponent != null) {
            animationComponent.cullingType = AnimationCullingType.AlwaysAnimate;
        }
    }

    /// <summary>
    /// This swaps the sounds of gaits whose animation name contains "trot" or "gallop",
    /// case-insensitive, for the limping clips, and trot wins when a name has both. The change is
    /// in place, and PlayGaitSound picks it up at the next gait evaluation because the clip then
    /// differs.
    /// </summary>
    public void SetUpLimpy () {
        foreach (Gait gait in gaitsFromSlowToFast) {
            if (gait.animationName.ToLower().Contains("trot")) {
                gait.sound = limpyTrotSound;
                gait.soundOnAsphalt = limpyTrotSoundOnAsphalt;
            } else if (gait.animationName.ToLower().Contains("gallop")) {
                gait.sound = limpyGallopSound;
                gait.soundOnAsphalt = limpyGallopSoundOnAsphalt;
            }
        }
    }

    /// <summary>
    /// Suspending stops the gait sound and makes Update return at once. Resuming clears the gait
    /// lock, so a gait is chosen on the very next frame.
    /// </summary>
    public void SetSuspended (bool suspended) {
        this.suspended = suspended;
        energyLossPerSecondFromGait = 0f;
        if (suspended) {
            StopGaitSound();
        } else {
            gaitLockTimer = 0f;
        }
    }

    public void EnableAlternateAnimations (bool enable) {
        alternateAnimationsEnabled = enable;
    }

    /// <summary>
    /// These overloads default the speed to 1 and the cross-fade to crossFadeDuration, and all of
    /// them reach the RPC version with restartIfPlaying false.
    /// </summary>
    public void PlayOverridingAnimation (string animationName, WrapMode wrapMode) {
        PlayOverridingAnimation(animationName, 1f, wrapMode);
    }

    public void PlayOverridingAnimation (string animationName, float animationSpeed, WrapMode wrapMode) {
        PlayOverridingAnimation(animationName, animationSpeed, wrapMode, crossFadeDuration);
    }

    public void PlayOverridingAnimation (string animationName, float animationSpeed, WrapMode wrapMode, float crossFadeDurationUsed) {
        PlayOverridingAnimation(animationName, animationSpeed, (int) wrapMode, crossFadeDurationUsed, false);
    }

    /// <summary>
    /// This marks the animation as overriding, so Update stops choosing gait animations until it
    /// ends, then plays it. Remote copies receive restartIfPlaying true and restart it even if it
    /// is already running. WrapMode is sent as an int for the RPC.
    /// </summary>
    [RPC]
    public void PlayOverridingAnimation(string animationName, float animationSpeed, int wrapModeAsInt, float crossFadeDurationUsed, bool restartIfPlaying) {
        overridingAnimationName = animationName;
        gaitLockTimer = 0f;
        energyLossPerSecondFromGait = 0f;
        PlayAnimation(animationName, animationSpeed, (WrapMode)wrapModeAsInt, crossFadeDurationUsed, restartIfPlaying);
        // Clearing this flag restarts the Idle_extended ping-pong in its forward direction on
        // remote copies.
        isSitAnimationReverted = false;
        if (GlobalState.DoNetworking && photonView.isMine) {
            photonView.RPC("PlayOverridingAnimation", PhotonTargets.Others, animationName, animationSpeed, wrapModeAsInt, crossFadeDurationUsed, true);
        }
    }

    /// <summary>
    /// Only the override marker is cleared and the current clip is not stopped. The gait animation
    /// cross-fades in at the next gait evaluation.
    /// </summary>
    [RPC]
    public void StopOverridingAnimation () {
        overridingAnimationName = null;
        if (GlobalState.DoNetworking && photonView.isMine) {
            photonView.RPC("StopOverridingAnimation", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// The override is cleared only if it matches the named animation, so a different override
    /// started since is left alone. The call is forwarded either way.
    /// </summary>
    [RPC]
    public void StopOverridingAnimation (string animationName) {
        if (overridingAnimationName == animationName) {
            overridingAnimationName = null;
        }
        if (GlobalState.DoNetworking && photonView.isMine) {
            photonView.RPC("StopOverridingAnimation", PhotonTargets.Others, animationName);
        }
    }

    /// <summary>
    /// PlayAnimation consumes this one-shot flag only when it actually starts a clip, and that clip
    /// snaps in with Play instead of cross-fading.
    /// </summary>
    public void IgnoreCrossFadeNextAnimation () {
        ignoreCrossFadeForNextAnimation = true;
    }

    public bool IsPlayingAnimation (string animationName) {
        return animationComponent.IsPlaying(animationName);
    }

    /// <summary>
    /// Suspension, death and a zero time scale each end the frame early. Otherwise Update resumes
    /// audio it paused earlier, reads speed from the rigidbody (zero when kinematic), and
    /// re-evaluates the gait once the lock has run out.
    /// </summary>
    public void Update () {
        if (suspended) {
            return;
        }
        if (fsm.IsDead()) {
            if (generalAudio.isPlaying) {
                StopGaitSound();
            }
            return;
        }
        // The sources are flagged as paused, so the resume branch below restarts exactly those
        // that this code paused.
        if (Time.timeScale == 0f) {
            if (generalAudio.isPlaying) {
                generalAudio.Pause();
                generalAudioPaused = true;
            }
            if (mouthAudio.isPlaying) {
                mouthAudio.Pause();
                mouthAudioPaused = true;
            }
            return;
        }
        if (Time.timeScale > 0f) {
            if (generalAudioPaused) {
                generalAudio.Play();
                generalAudioPaused = false;
            }
            if (mouthAudioPaused) {
                mouthAudio.Play();
                mouthAudioPaused = false;
            }
        }
        playingAnimation = animationComponent.isPlaying;
        gaitLockTimer -= Time.deltaTime;
        float speed = (GetComponent<Rigidbody>().isKinematic) ? 0f : GetComponent<Rigidbody>().velocity.magnitude;
        // Turning in place counts only at zero mover speed, with a positive signed angular speed
        // taken as left. E.g. with a threshold of 10, +15 turns left, -15 turns right and 5 is
        // neither.
        bool stoppedAndRotatingLeft = (creatureMover.GetSignedAngularSpeed() > rotationSpeedThreshold && creatureMover.GetSpeed() == 0f);
        bool stoppedAndRotatingRight = (creatureMover.GetSignedAngularSpeed() < -rotationSpeedThreshold && creatureMover.GetSpeed() == 0f);
        bool swimming = creatureMover.IsSwimming();
        // A finished override, such as a clip played with WrapMode.Once, is dropped here and hands
        // control back to gait selection.
        if (overridingAnimationName != null && !animationComponent.IsPlaying(overridingAnimationName)) {
            overridingAnimationName = null;
        }
        if (gaitLockTimer <= 0f) {
            int gaitUsedIndex = -1;
            Gait gaitUsed = null;
            // E.g. gaits with maxSpeed 0, 2 and 6 at speed 3 while moving straight pick index 2.
            // At speed 9 none fits, and the last index is taken anyway.
            for (int a = 0; a < gaitsFromSlowToFast.Length; a++) {
                Gait gait = gaitsFromSlowToFast[a];
                bool usableForMovementType = (!stoppedAndRotatingLeft && !stoppedAndRotatingRight && gait.usableForMovingStraight) ||
                                            (stoppedAndRotatingLeft && gait.usableForTurningLeft) ||
                                            (stoppedAndRotatingRight && gait.usableForTurningRight);
                if ((gait.maxSpeed >= speed && usableForMovementType &&
                     (!swimming || gait.usableForSwimming)) || a == gaitsFromSlowToFast.Length - 1) {
                    gaitUsed = gait;
                    gaitUsedIndex = a;
                    this.gaitUsedIndex = gaitUsedIndex;
                    break;
                }
            }
            if (overridingAnimationName == null) {
                // Playback rate follows actual speed, with 1 used at rest so idle clips still run,
                // and walking backwards plays the clip in reverse. E.g. speed 2 with a multiplier
                // of 0.5 gives 1.
                float animationSpeed = (speed == 0f ? 1f : speed) * gaitUsed.animationSpeedMultiplier;
                if (creatureMover.IsWalkingBackwards()) {
                    animationSpeed = -animationSpeed;
                }
                // The lock restarts whenever the gait's base loop isn't already playing, which
                // includes while its alternate plays.
                if (!animationComponent.IsPlaying(gaitUsed.animationName)) {
                    gaitLockTimer = gaitUsed.lockDuration;
                }
                alternateAnimationTimer -= Time.deltaTime;
                if (!IsPlayingAnimation(gaitUsed.animationName)) {
                    // While the base loop isn't playing, the countdown is rerolled between the
                    // gait's min and max, so it only runs down during the loop.
                    alternateAnimationTimer = UnityEngine.Random.Range(gaitUsed.minTimeBeforeAlternate, gaitUsed.maxTimeBeforeAlternate);
                }
                    // An alternate plays once when enabled, named and due, and is requested again
                    // while it still runs so it finishes before the loop resumes.
                    if ((alternateAnimationsEnabled && gaitUsed.alternateAnimationName != string.Empty && alternateAnimationTimer <= 0f) || IsPlayingAnimation(gaitUsed.alternateAnimationName)) {
                    PlayAnimation(gaitUsed.alternateAnimationName, animationSpeed, WrapMode.Once, crossFadeDuration, false);
                } else {
                    PlayAnimation(gaitUsed.animationName, animationSpeed, WrapMode.Loop, crossFadeDuration, false);
                }
            }
            // The gait sound and energy loss are updated even during an override. PlayGaitSound
            // restarts audio only on a clip change.
            PlayGaitSound(gaitUsedIndex, creatureMover.IsWading());
            energyLossPerSecondFromGait = gaitUsed.energyLossPerSecond;
        }
        previousPosition = transform.position;
        previousForward = transform.forward;
        if (particleEmitter != null) {
            particleEmitter.emit = (speed != 0f);
        }
        // On remote copies of a player, Idle_extended is ping-ponged locally between the start and
        // end ratios by reversing its speed, with isSitAnimationReverted tracking the direction.
        // E.g. ratios 0.4 and 0.9 make it swing between 40% and 90% of the clip.
        if (overridingAnimationName == "Idle_extended" && playerControlState != null && GlobalState.DoNetworking && !photonView.isMine) {
            if (GetNormalizedTime("Idle_extended") > playerControlState.sitDownAnimationPingPongEndRatio && !isSitAnimationReverted) {
                isSitAnimationReverted = true;
                SetAnimationSpeed("Idle_extended", -playerControlState.sitDownAnimationPingPongSpeed);
            }
            else if (GetNormalizedTime("Idle_extended") < playerControlState.sitDownAnimationPingPongStartRatio && isSitAnimationReverted) {
                isSitAnimationReverted = false;
                SetAnimationSpeed("Idle_extended", playerControlState.sitDownAnimationPingPongSpeed);
            }
		}
        UpdateDustAndSnow();
    }

    /// <summary>
    /// For each entry, the system matching the terrain is the candidate and the other one is turned
    /// off. The candidate emits only while a listed animation plays and the creature is neither
    /// wading nor on asphalt. Snow also needs the splat map's snow value here to reach
    /// particlesSnowThreshold.
    /// </summary>
    private void UpdateDustAndSnow () {
        foreach (ParticleEntry particleEntry in particleEntries) {
            ParticleSystem otherParticleEntry = (LandscapeQualityManager.Main.IsTerrainSnowy()) ? particleEntry.snowParticles : particleEntry.dustParticles;
            if (otherParticleEntry != particleEntry.dustParticles && particleEntry.dustParticles != null && particleEntry.dustParticles.enableEmission) {
                particleEntry.dustParticles.enableEmission = false;
            }
            if (otherParticleEntry != particleEntry.snowParticles && particleEntry.snowParticles != null && particleEntry.snowParticles.enableEmission) {
                particleEntry.snowParticles.enableEmission = false;
            }
            if (otherParticleEntry != null) {
                bool playingDustOrSnowAnimation = false;
                foreach (string playingDustOrSnowAnimationName in particleEntry.animationsWithDustOrSnow) {
                    if (IsPlayingAnimation(playingDustOrSnowAnimationName)) {
                        playingDustOrSnowAnimation = true;
                    }
                }
                if (creatureMover.IsWading()) {
                    playingDustOrSnowAnimation = false;
                }
                if (creatureMover.IsOnAsphalt()) {
                    playingDustOrSnowAnimation = false;
                }
                if (otherParticleEntry == particleEntry.snowParticles && SplatMapManager.Main.GetCombinedSnowSplatValue(transform.position) < particlesSnowThreshold) {
                    playingDustOrSnowAnimation = false;
                }
                otherParticleEntry.enableEmission = playingDustOrSnowAnimation;
            }
        }
    }

    public float GetEnergyLossPerSecondFromGait () {
        return energyLossPerSecondFromGait;
    }

    /// <summary>
    /// The water clip is used in water only for gaits that have a normal sound. Otherwise the
    /// asphalt clip is used when present and on asphalt, and the normal sound in all other cases.
    /// Audio is reset to loop at the gait's volume only when the clip differs or a set clip has
    /// stopped, and only then is the call forwarded. A null clip sets fadeOutAudio instead of
    /// playing.
    /// </summary>
    [RPC]
    public void PlayGaitSound (int gaitToUseIndex, bool isInWater) {
        Gait gaitUsed = gaitsFromSlowToFast[gaitToUseIndex];
        AudioClip soundToUse;
        if (gaitUsed.sound != null && isInWater) {
            soundToUse = gaitSoundInWater;
        } else if (gaitUsed.soundOnAsphalt != null && creatureMover.IsOnAsphalt()) {
            soundToUse = gaitUsed.soundOnAsphalt;
        } else {
            soundToUse = gaitUsed.sound;
        }
        if (generalAudio.clip != soundToUse || (generalAudio.clip != null && !generalAudio.isPlaying)) {
            generalAudio.clip = soundToUse;
            generalAudio.loop = true;
            generalAudio.volume = gaitUsed.soundVolume;
            if (soundToUse != null) {
                generalAudio.Play();
                fadeOutAudio = false;
            } else {
                fadeOutAudio = true;
            }
            if (GlobalState.DoNetworking && photonView.isMine) {
                photonView.RPC("PlayGaitSound", PhotonTargets.Others, gaitToUseIndex, isInWater);
            }
        }
    }

    /// <summary>
    /// The clip is cleared so that the next PlayGaitSound sees a change and starts again.
    /// </summary>
    [RPC]
    public void StopGaitSound () {
        if (generalAudio.clip != null) {
            generalAudio.Stop();
            generalAudio.clip = null;
        }
        if (GlobalState.DoNetworking && photonView.isMine) {
            photonView.RPC("StopGaitSound", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// Speed and wrap mode are applied even to a clip that is already running, so speed tracks
    /// movement on every evaluation. A clip is started only if it isn't playing, and
    /// restartIfPlaying first stops all animations to force a restart. Null or empty names do
    /// nothing.
    /// </summary>
    private void PlayAnimation(string animationName, float animationSpeed, WrapMode wrapMode, float crossFadeDurationUsed, bool restartIfPlaying) {
        if (string.IsNullOrEmpty(animationName)) {
            return;
        }
        try {
            animationComponent[animationName].speed = animationSpeed;
        } catch (System.NullReferenceException e ) {
            Debug.LogError("Error playing animation " + animationName + " on " + name + ", animationComponent: " + animationComponent.name + ", error: " + e.StackTrace);
        }
        animationComponent[animationName].wrapMode = wrapMode;
        if (restartIfPlaying && animationComponent.IsPlaying(animationName)) {
            animationComponent.Stop();
        }
        if (!animationComponent.IsPlaying(animationName)) {
            if (ignoreCrossFadeForNextAnimation) {
                animationComponent.Play(animationName);
                ignoreCrossFadeForNextAnimation = false;
            } else {
                animationComponent.CrossFade(animationName, crossFadeDurationUsed);
            }
        }
    }

    /// <summary>
    /// This must be called every frame to hold the turn, because LateUpdate resets it on any frame
    /// without a call. An amount of 1 reaches maxHeadTurnAngle.
    /// </summary>
    public void SetHeadTurnAmount (float turnAmount) {
        turnedHeadThisFrame = true;
        targetHeadTurnAmount = turnAmount;
    }

    public void ResetHeadTurn () {
        targetHeadTurnAmount = 0f;
        headTurnAmount = 0f;
    }

    /// <summary>
    /// The yaw is multiplied onto the mouth source transform's current local rotation after Update.
    /// E.g. damping 5 and 0.02 s frames move the amount 10% of the way to the target per frame, and
    /// an amount of 0.5 adds 15 degrees when the maximum is 30.
    /// </summary>
    public void LateUpdate () {
        if (mouthAudio != null && turnedHeadThisFrame && animationComponent.isPlaying) {
            headTurnAmount = Mathf.Lerp(headTurnAmount, targetHeadTurnAmount, headTurnDamping * Time.deltaTime);
            mouthAudio.transform.localRotation = mouthAudio.transform.localRotation * Quaternion.Euler(0f, headTurnAmount * maxHeadTurnAngle, 0f);
        } else {
            ResetHeadTurn();
        }
        turnedHeadThisFrame = false;
    }

    public void PlayMouthAudio (AudioClip sound) {
        PlayMouthAudio(sound, true, 1f);
    }

    /// <summary>
    /// One-shot mode layers the clip over anything playing and resets the source volume to 1, so
    /// only the argument scales it. Non-one-shot mode plays only when the source is idle, so
    /// requests made while it is busy are dropped. A null clip is sent as a null name, which
    /// receivers ignore.
    /// </summary>
    public void PlayMouthAudio (AudioClip sound, bool oneShot, float volume) {
        if (oneShot) {
            mouthAudio.volume = 1f;
            mouthAudio.PlayOneShot(sound, volume);
        } else if (!mouthAudio.isPlaying) {
            mouthAudio.clip = sound;
            mouthAudio.volume = volume;
            mouthAudio.loop = false;
            mouthAudio.Play();
        }
        if (GlobalState.DoNetworking && photonView.isMine) {
            photonView.RPC("PlayMouthAudio", PhotonTargets.Others, sound == null ? null : sound.name, oneShot, volume);
        }
    }

    /// <summary>
    /// This is the network entry point. It plays the first registered clip with this name and
    /// ignores unknown names. The inner call does not forward again, because this copy's view isn't
    /// owned locally.
    /// </summary>
    [RPC]
    public void PlayMouthAudio (string soundName, bool oneShot, float volume) {
        if (soundName == null) {
            return;
        }
        foreach (AudioClip clip in soundsFromStates) {
            if (clip != null && clip.name == soundName) {
                PlayMouthAudio(clip, oneShot, volume);
                return;
            }
        }
    }

    /// <summary>
    /// The source is stopped only when this clip is its assigned clip, which the non-one-shot
    /// PlayMouthAudio sets.
    /// </summary>
    public void StopMouthAudio(AudioClip sound) {
        if (mouthAudio.clip == sound) {
            mouthAudio.Stop();
        }
        if (GlobalState.DoNetworking && photonView.isMine) {
            photonView.RPC("StopMouthAudio", PhotonTargets.Others, sound == null ? null : sound.name);
        }
    }

    /// <summary>
    /// A received name is resolved against registered clips the same way as PlayMouthAudio.
    /// </summary>
    [RPC]
    public void StopMouthAudio (string soundName) {
        if (soundName == null) {
            return;
        }
        foreach (AudioClip clip in soundsFromStates) {
            if (clip != null && clip.name == soundName) {
                StopMouthAudio(clip);
                return;
            }
        }
    }

    /// <summary>
    /// This switches to another Animation and finds the mouth source again under it. The first
    /// AudioSource found is taken, then replaced by one whose name matches the old mouth source's
    /// name. When the new hierarchy has no AudioSource, one is added to each child with that name.
    /// If no child has that name, the old source stays in use.
    /// </summary>
    public void SetAnimationComponent (Animation animationComponent) {
        this.animationComponent = animationComponent;
        animationComponent.cullingType = AnimationCullingType.AlwaysAnimate;
        bool audioSourceFound = false;
        string mouthAudioName = mouthAudio.name;
        foreach (AudioSource source in animationComponent.GetComponentsInChildren<AudioSource>()) {
            if (!audioSourceFound || source.name == mouthAudioName) {
                audioSourceFound = true;
                mouthAudio = source;
            }
        }
        if (!audioSourceFound) {
            foreach (Transform child in animationComponent.GetComponentsInChildren<Transform>()) {
                if (child.name == mouthAudioName) {
                    mouthAudio = child.gameObject.AddComponent<AudioSource>();
                }
            }
        }
        mouthAudio.playOnAwake = false;
    }

    /// <summary>
    /// normalizedTime includes completed loops, so a looping clip reports values above 1 after its
    /// first cycle.
    /// </summary>
    public float GetNormalizedTime (string animationName) {
        float normalizedTime = animationComponent[animationName].normalizedTime;
        return normalizedTime;
    }

    public float GetTime (string animationName) {
        return animationComponent[animationName].time;
    }

    public float GetAnimationWeight (string animationName) {
        return animationComponent[animationName].weight;
    }

    public float GetAnimationSpeed (string animationName) {
        return animationComponent[animationName].speed;
    }

    public void SetAnimationSpeed (string animationName, float speed) {
        animationComponent[animationName].speed = speed;
    }

    public float GetAnimationLength (string animationName) {
        return animationComponent[animationName].length;
    }
}
