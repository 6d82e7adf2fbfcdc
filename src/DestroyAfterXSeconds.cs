/*
 * Destroys its own game object lifetimeInSeconds after Start by invoking DestroyObject by name
 * with that delay.
 */
using UnityEngine;

public class DestroyAfterXSeconds : MonoBehaviour
{
    public float lifetimeInSeconds = 10.0f;

    private void Start()
    {
         Invoke("DestroyObject", lifetimeInSeconds);
    }

    private void DestroyObject()
    {
        Destroy(gameObject);
    }
}
