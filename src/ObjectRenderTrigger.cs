/*
 * Shows this object's renderers only while the local player is inside the trigger. Start hides
 * them all, entering enables them, and leaving hides them again.
 */
using UnityEngine;

public class ObjectRenderTrigger : MonoBehaviour
{
    private Renderer[] renderers;
    public ObjectRenderTrigger()
    {
    }

    public void Start()
    {
        // The list includes renderers on this object itself. It is fixed at Start, so renderers
        // added later are never toggled.
        renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers)
        {
            renderer.enabled = false;
        }
    }

    public void OnTriggerEnter(Collider coll)
    {
        if (NetworkController.IsLocalPlayer(coll.transform))
        {
            foreach (var renderer in renderers)
            {
                renderer.enabled = true;
            }
        }
    }

    public void OnTriggerExit(Collider coll)
    {
        if (NetworkController.IsLocalPlayer(coll.transform))
        {
            foreach (var renderer in renderers)
            {
                renderer.enabled = false;
            }
        }
    }
}
