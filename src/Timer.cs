/*
 * Measures elapsed game time with pause and resume. While paused, paused_at holds the reading;
 * while running, start is back-dated so Time.time minus start is the reading. A new Timer runs
 * from zero.
 */
using UnityEngine;

//Simple Timer

[System.Serializable]
public class Timer
{    
    float start;
    float paused_at;
    bool paused = true;
    
    public Timer ()
    {
        Reset ();
    }
    
    public float ReadTime()
    {
        if (paused) {
            return paused_at;
        }
        return Time.time - start;
    }
        
    public void SetTime (float i_Time)
    {
        if (paused) {
            paused_at = i_Time;
        } else {
            // Setting 3 at Time.time 10 gives start 7, so ReadTime at 12 returns 5.
            start = Time.time - i_Time;
        }
    }

    public void Pause ()
    { 
        if (paused) {
            return;
        }
        paused_at = ReadTime ();
        paused = true;
    }
        
    public void Start ()
    {
        if (!paused) {
            return;
        }
        paused = false;
        // Resuming re-bases start so the frozen reading continues from where it stopped.
        SetTime (paused_at);
    }
    
    public void Reset ()
    {
        SetTime (0.0f);
        Start ();
    }
}
