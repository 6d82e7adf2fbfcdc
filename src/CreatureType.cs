/*
 * Serializable enum of twelve creature kinds, where Undefined is six and All is eight.
 */
using System;

[Serializable]
public enum CreatureType
{
    Wolf,
    Elk,
    Coyote,
    Hare,
    Grizzly,
    Pup,
    Undefined,
    Eagle,
    All,
    Cougar,
    Fox,
    Housecat
}
