/// <summary>
/// Holds the background sprite for one row of the options list.
/// </summary>
public class OptionsItem : UnityEngine.MonoBehaviour
{
    public tk2dSlicedSprite SpriteBackground;
}
