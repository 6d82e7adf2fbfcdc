/*
 * Adds a footprint controller in Awake and copies this component's list, cap and delay into it.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootprintsSettings: MonoBehaviour
{   
    public List<FootprintBase> footprints = new List<FootprintBase>();
    public int maxNumberOfFootprints = 100;
    public float footprintDelay = 5;

    void Awake()
    {
        FootPrintsController footprintsController = gameObject.AddComponent<FootPrintsController>();

        // The list is assigned by reference, so both components share it.
        footprintsController.footprints = footprints;

        footprintsController.maxNumberOfFootprints = maxNumberOfFootprints;

        footprintsController.footprintDelay = footprintDelay;
    }
}
