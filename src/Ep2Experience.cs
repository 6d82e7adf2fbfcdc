/*
 * Subclass of Ep2XPBase that adds no members, so all behaviour comes from the base class.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class Ep2Experience : Ep2XPBase
{
}
