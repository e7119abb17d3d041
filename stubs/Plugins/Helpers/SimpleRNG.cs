// Stands in for the SimpleRNG helper: a multiply-with-carry random number generator whose two halves
// SceneMain.Start seeds from the clock.
using System;

public static class SimpleRNG
{
    private static uint w = 521288629;
    private static uint z = 362436069;

    /// <summary>A zero half would lock its generator at zero, so it keeps its old value.</summary>
    public static void SetSeedFromSystemTime()
    {
        long t = DateTime.Now.ToFileTime();
        uint u = (uint)(t >> 16), v = (uint)(t % 4294967296);
        if (u != 0) w = u;
        if (v != 0) z = v;
    }
}
