/*
 * Lists three game types, with PackLife at zero as the default value.
 */
using UnityEngine;

public enum GameType
{
    PackLife,
    RaisePups,
    WolvesVsElk
}
