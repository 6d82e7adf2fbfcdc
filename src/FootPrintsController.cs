/*
 * Concrete footprint controller that adds nothing to its base class.
 */
using UnityEngine;

public class FootPrintsController: FootPrintsControllerBase
{   

}
