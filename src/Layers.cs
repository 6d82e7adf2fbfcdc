using UnityEngine;

/// <summary>
/// Layer indices used to build masks; they must match the project's layer setup.
/// </summary>
public class Layers : MonoBehaviour {
	public static int ignoreRaycast = 2;
	public static int scent = 8;
	public static int compass = 9;
	public static int npcCreatures = 10;
	public static int Player = 11;
	public static int scape = 12;
	public static int actionZones = 13;
	public static int autopilotZones = 14; // invisible coliders used for autopilot check zones
	public static int ui = 15; // for in world ui like dragon tabs, 
	public static int obstacles = 16; // special layer for pathing
	public static int scentPlume = 17; // scent particles
    
    public static LayerMask CreateInclusiveMask(int[] layers) {
        int layerMask = 0;
        for (int i = 0; i < layers.Length; ++i) {
            // Masking with 31 keeps the shift in range; a layer of 33 becomes bit 1 rather than
            // failing.
            layerMask |= 1 << (layers[i] & 31);
        }
        return (LayerMask)layerMask;
    }

    public static LayerMask CreateExclusiveMask(int[] layers) {
        int layerMask = 0;
        for (int i = 0; i < layers.Length; ++i) {
            layerMask |= 1 << (layers[i] & 31);
        }
        // Inverted mask: every layer except the listed ones, e.g. {2} gives all bits but bit 2.
        return (LayerMask)~layerMask;
    }
}
