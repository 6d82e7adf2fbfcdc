using UnityEngine;

/// <summary>
/// The spot a creature attacks from (a wolf's jaws, a bear's paws), set in the inspector of the
/// cursor and of the animation controllers.
/// </summary>
public class AttackZone : ActionZoneBase
{
}
