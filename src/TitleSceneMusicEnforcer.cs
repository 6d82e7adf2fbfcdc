using UnityEngine;

// This hackishly makes sure that the music
// never stops playing on the title screen,
// because we have the title screen brodcast all
// across a multiplayer network
public class TitleSceneMusicEnforcer : MonoBehaviour
{
    /// <summary>
    /// Runs late in each frame and restarts the clip whenever it stops, so the music loops without
    /// end.
    /// </summary>
    void LateUpdate()
    {
        // If we're playing on the title screen, we want
        // the music to keep playing endlessly.
        if (!audio.isPlaying)
            audio.Play();
    }
}
