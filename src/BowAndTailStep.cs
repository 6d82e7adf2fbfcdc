/*
 * Names six bow-and-tail steps, numbered from Approach at zero to Done at five.
 */
using UnityEngine;

public enum BowAndTailStep
{
    Approach,
    WaitForLeader,
    Bow,
    Tail,
    WaitForFollower,
    Done
}
