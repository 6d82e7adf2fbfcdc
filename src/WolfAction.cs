using UnityEngine;

/// <summary>
/// The player wolf's current action or emote. Members number from 0 in listed order, so an
/// inspector field that stores one (ButtonTextGroup.action) changes meaning if a member is
/// inserted. The lower-case members are the cattle-ranch controller's actions.
/// </summary>
public enum WolfAction
{
	None,
	Idle,
	Trot,
	Gallop,
	Stalk,
	Backwards,
	TurnInPlace,
	Leap,
	GallopLeap,
	Bite,
	GallopBite,
	Eat,
	Pickup,
	Regurgitate,
	Howl,
	Urinate,
	Bow,
	WagTail,
	Snarl,
	RollOver,
	TailSubmissive,
	TailConfident,
	Grin,
	EarsForward,
	AvertGaze,
	Whine,
	jump,
	eat,
	bite
}
