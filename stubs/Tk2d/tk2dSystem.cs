// Stand-in for 2D Toolkit's tk2dSystem: keeps the chosen asset platform ("2x"); with no art to load,
// nothing else depends on it.
public class tk2dSystem
{
	public static string CurrentPlatform { get; set; } = "";
}
