/*
 * Holds serializable settings for one movement gait: animations, top speed, swimming use, sounds,
 * energy cost, lock time and the delay range before the alternate animation.
 */
using System;
using UnityEngine;


[Serializable]
public class Gait
{
    public string animationName;
    public string alternateAnimationName;
    public float maxSpeed;
    public bool usableForSwimming;
    public float animationSpeedMultiplier;
    public AudioClip sound;
    public AudioClip soundOnAsphalt;
    public float soundVolume;
    public float energyLossPerSecond;
    public float lockDuration;

    public float minTimeBeforeAlternate;
    public float maxTimeBeforeAlternate;

    /// <summary>
    /// All three direction flags default to true unless serialized data sets them otherwise.
    /// </summary>
    public bool usableForMovingStraight = true;
    public bool usableForTurningLeft = true;
    public bool usableForTurningRight = true;
}
