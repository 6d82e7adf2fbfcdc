/*
 * Logs each frame's delta time and its reciprocal as FPS, e.g. 0.02 s gives 50.
 */
using UnityEngine;

public class FrameTimeLogger : MonoBehaviour
{
    public void Update()
    {
        Debug.Log("Delta time: " + Time.deltaTime + ", FPS: " + (1 / Time.deltaTime));
    }
}
