/*
 * Samples a FractalNoise that is created on first use, at a position taken from the time, so
 * repeated calls return values that change gradually as Time.time advances.
 */
using UnityEngine;

public class SmoothRandom {

    static FractalNoise s_Noise;

    public static Vector3 GetVector3(float speed)
    {
        float t = Time.time * 0.01f * speed;
        // The three axes share the same t and differ only in the second argument.
        return new Vector3(Get().HybridMultifractal(t, 15.73f, 0.58f), Get().HybridMultifractal(t, 63.94f, 0.58f), Get().HybridMultifractal(t, 0.2f, 0.58f));
    }

    public static float Get(float speed)
    {
        float t = Time.time * 0.01f * speed;
        // Here t is scaled by a further 0.01: Time.time 100 with speed 1 gives t = 1, which
        // samples at 0.01.
        return Get().HybridMultifractal(t*0.01f, 15.7f, 0.65f);
    }

    static FractalNoise Get()
    {
        if (s_Noise == null)
        {
            s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
        }

        return s_Noise;
    }
}
