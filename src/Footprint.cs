/*
 * Concrete footprint type that adds nothing to its base class.
 */
using UnityEngine;

public class Footprint : FootprintBase
{
	
}
