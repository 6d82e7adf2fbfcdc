/*
 * Ranch calf that inherits all behaviour from CalfController unchanged.
 */
using UnityEngine;

public class RanchCalf : CalfController {

}
