/*
 * Produces values in the 0 to 1 range that change smoothly with game time, drawn from one shared
 * noise object created on first use. Both public methods sample at a point set by Time.time scaled
 * by 0.01 and the given speed, multiply by 1.666667 and clamp. FractalNoiseParams is a
 * serializable set of noise settings with default values.
 */
using System;
using UnityEngine;

public class SmoothRandom
{
    private static FractalNoise s_Noise;

    public static Vector3 GetVector3(float speed)
    {
        // A speed of 0 fixes the sample point, so the result stays constant.
        float p = Time.time * 0.01f * speed;

        Vector3 randomVector;
        randomVector.x = (Get().HybridMultifractal(p, 15.73f, 0.58f));
        randomVector.y = (Get().HybridMultifractal(p, 63.94f, 0.58f));
        randomVector.z = (Get().HybridMultifractal(p, 0.2f, 0.58f));
        randomVector *= 1.666667f;

        // After scaling, any raw noise value of 0.6 or more reaches 1 and negatives become 0.
        randomVector = new Vector3(Mathf.Clamp01(randomVector.x), Mathf.Clamp01(randomVector.y), Mathf.Clamp01(randomVector.z));

        return randomVector;

    }
    public static float Get(float speed)
    {
        float p = Time.time * 0.01f * speed;

        float randomNumber;
        randomNumber = (Get().HybridMultifractal(p, 15.7f, 0.58f));
        randomNumber *= 1.666667f;

        randomNumber = Mathf.Clamp01(randomNumber);

        return randomNumber;
    }

    private static FractalNoise Get()
    {
        if (s_Noise == null)
            s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);

        return s_Noise;
    }
}



[Serializable]
public class FractalNoiseParams
{
    public float h = 0.69f;
    public float lacunarity = 6.18f;
    public float octaves = 8.379f;
    public float offset = 0.75f;
    public float xScale = 1.0f;
    public float yScale = 1.0f;
    public float valueScale = 1.0f;
}
