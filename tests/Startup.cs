// Records the game's statics before any test touches them, so that Game.Start can give a fresh start.
using System.Runtime.CompilerServices;

static class Startup
{
    [ModuleInitializer]
    internal static void Init() => Game.RecordStatics();
}
