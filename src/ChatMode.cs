/*
 * Lists four chat modes, with Voice at zero as the default value.
 */
using UnityEngine;

public enum ChatMode
{
    Voice,
    Lexicon,
    Phrase,
    Disabled
}
