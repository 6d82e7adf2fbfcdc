/*
 * Declares ScentInfo as a ScentInfoBase subclass that adds no members.
 */
using UnityEngine;

public class ScentInfo : ScentInfoBase {
	
}
