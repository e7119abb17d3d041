// Stands in for the SimpleRNG helper: a multiply-with-carry random number generator (two 16-bit lag-1 MWC
// generators combined), seeded from the clock by SceneMain.Start.
using System;

public static class SimpleRNG
{
    private static uint w = 521288629;
    private static uint z = 362436069;

    /// <summary>A zero half would lock its generator at zero, so it keeps its old value.</summary>
    public static void SetSeed(uint u, uint v)
    {
        if (u != 0) w = u;
        if (v != 0) z = v;
    }

    public static void SetSeedFromSystemTime()
    {
        long t = DateTime.Now.ToFileTime();
        SetSeed((uint)(t >> 16), (uint)(t % 4294967296));
    }

    /// <summary>Uniform in the open interval (0, 1).</summary>
    public static double GetUniform()
    {
        return (GetUint() + 1.0) * 2.328306435454494e-10;
    }

    private static uint GetUint()
    {
        z = 36969 * (z & 65535) + (z >> 16);
        w = 18000 * (w & 65535) + (w >> 16);
        return (z << 16) + w;
    }
}
