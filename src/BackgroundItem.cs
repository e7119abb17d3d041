using UnityEngine;

/// <summary>
/// One background in the options' list, bundled or downloadable. Declared for the build; the
/// options issue fills it.
/// </summary>
public class BackgroundItem : MonoBehaviour
{
    public string Background = "";
    public bool IsDownloadable = false;
    public tk2dBaseSprite SpriteSelected;

    public void Init()
    {
        throw new System.NotImplementedException();
    }

    public bool IsFileCached()
    {
        throw new System.NotImplementedException();
    }
}
