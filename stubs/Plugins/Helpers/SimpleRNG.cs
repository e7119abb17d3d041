// Stands in for the SimpleRNG helper, a random number generator that SceneMain.Start seeds from the clock;
// nothing draws from it, so the seed is not kept.
public static class SimpleRNG
{
    public static void SetSeedFromSystemTime()
    {
    }
}
