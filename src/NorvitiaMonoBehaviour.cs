using UnityEngine;

/// <summary>
/// Base of the game's panels, tiles and pieces. trans is the object's transform, looked up once
/// on first use, so it also works before Awake and in subclasses with their own Awake.
/// </summary>
public class NorvitiaMonoBehaviour : MonoBehaviour
{
    [System.NonSerialized]
    private Transform cachedTransform;

    public Transform trans
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }
}
