/*
 * When a Player-tagged collider enters while this object is active, it asks its parents to
 * register this object and then start a social encounter.
 */
using UnityEngine;

public class SocialArenaTrigger : MonoBehaviour
{
    public SocialArenaTrigger()
    {
    }

    public void OnTriggerEnter(Collider coll)
    {
        if (gameObject.active && coll.tag == "Player")
        {
            SendMessageUpwards("RegisterCollider", gameObject, SendMessageOptions.DontRequireReceiver);
            SendMessageUpwards("StartSocialEncounter", SendMessageOptions.DontRequireReceiver);
        }
    }
}
