/*
 * Lists four axis-as-button states, with Inactive as the zero default.
 */
using UnityEngine;

public enum AxisButtonState
{
    Inactive,
    Down,
    Active,
    Up
}
