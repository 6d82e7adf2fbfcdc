/*
 * Names eight pup-carrying steps, from GoToPup at zero to Finished at seven.
 */
using UnityEngine;

public enum CarryPupStep
{
    GoToPup,
    LowerHead,
    LiftPup,
    MoveOnOwnBank,
    MoveAcrossRiver,
    LowerPup,
    LiftHead,
    Finished
}
