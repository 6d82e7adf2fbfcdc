using UnityEngine;

/// <summary>
/// Base of the zones on a creature or carcass where something can be done to it or by it: the
/// action zones a wolf bites or eats at, and the attack zones a creature strikes from. Physiology
/// gathers every one under its root.
/// </summary>
public abstract class ActionZoneBase : MonoBehaviour
{
}
