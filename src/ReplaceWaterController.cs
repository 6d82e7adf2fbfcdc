/*
 * Spawns water prefabs as children of target transforms, keeps a list of them and answers
 * nearest-water queries. ReplaceWith builds a child named "NewWater", copies the target's pose and
 * scale, configures its Water3 and registers it. RemoveBy finds that child by name, drops it from
 * the list and destroys it. GetClosestWater scans the same list, so only water created through
 * ReplaceWith is ever found.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplaceWaterController : MonoBehaviour
{
    public GameObject prefab;
    private List<Transform> water3List;

    public static ReplaceWaterController Main { get; private set; }

    void Awake()
    {
        // The first instance to wake keeps the static slot; later instances still run but are not
        // reachable through Main.
        if (!Main)
            Main = this;
        water3List = new List<Transform>();
    }

    public void ReplaceWith(Transform target, bool isStill, bool canBeUnderWater)
    {
        GameObject nextObject = (GameObject)MonoBehaviour.Instantiate(prefab, target.position, target.rotation);
        nextObject.name = "NewWater";
        nextObject.transform.localScale = target.localScale;
        nextObject.transform.parent = target;
		
		Water3 waterComponent
			= nextObject.GetComponentInChildren<Water3>();
		// Assumes the prefab has a Water3 somewhere in its hierarchy.
		waterComponent.HandleUnderWater = canBeUnderWater;
		waterComponent.IsStill = isStill;

        nextObject.transform.localPosition += Vector3.zero;
		
        if (!water3List.Contains(nextObject.transform))
            water3List.Add(nextObject.transform);

    }

    public void RemoveBy(Transform target)
    {
        // Lookup is by the name set in ReplaceWith, so only the first child with that name is
        // removed.
        if (target && target.FindChild("NewWater"))
        {
            water3List.Remove(target.FindChild("NewWater"));
            Destroy(target.FindChild("NewWater").gameObject);
        }
        else
            Debug.LogError("Water3 is NULL. You can walk on air");
    }

    public Transform GetClosestWater(Vector3 pos)
    {
        Transform closestWater = null;
        // Water farther than 999 units from pos is never returned; with no list entries in range
        // the result is null.
        float closestDistance = 999;

        foreach (Transform water in water3List)
        {
            if ((water.position - pos).magnitude <= closestDistance)
            {
                closestDistance = (water.position - pos).magnitude;
                closestWater = water;
                closestWater.transform.position = water.position;
            }
        }
        return closestWater;
    }

    void Update()
    {
    }
}
