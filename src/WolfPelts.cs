/*
 * Exposes WolfPelts_ under this name, adding no members.
 */
using UnityEngine;

public class WolfPelts : WolfPelts_
{ }
