/*
 * Ranch cow that inherits all behaviour from CowController unchanged.
 */
using UnityEngine;

public class RanchCow : CowController {

}
