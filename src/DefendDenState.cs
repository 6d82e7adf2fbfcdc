/*
 * Lists seven den-defense states, with CougarRaid last at six, after Breather.
 */
using UnityEngine;

public enum DefendDenState
{
    CoyoteRaid,
    GrizzlyRaid,
    StrangerRaid,
    EagleRaid,
    RandomRaid,
    Breather,
    CougarRaid
}
