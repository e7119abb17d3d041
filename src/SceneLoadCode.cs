/*
 * On start, creates the loading sprite prefab and parents it under TransformAnchor, then resets
 * its local position so it sits on the anchor.
 */
using UnityEngine;
public class SceneLoadCode : MonoBehaviour
{
    #region --------------- unity lifecycle ---------------
    public GameObject PrefabSpriteLoad;
    public Transform TransformAnchor;
    private void Start()
    {
        GameObject goSprite = (GameObject)Instantiate(PrefabSpriteLoad, Vector3.zero, Quaternion.identity);
        goSprite.transform.parent = TransformAnchor;
        goSprite.transform.localPosition = Vector3.zero;
    }
    #endregion
}
