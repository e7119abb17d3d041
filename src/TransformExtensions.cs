using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Moves the transform to position in its parent's space, keeping its own local z, so a
    /// panel's layering depth survives being moved to a shared show or hide position.
    /// </summary>
    public static void SetWithCurrentZ(this Transform theTransform, Vector3 position)
    {
        theTransform.localPosition = new Vector3(position.x, position.y, theTransform.localPosition.z);
    }
}
