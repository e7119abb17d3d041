/*
 * Header of the pack list. Search shows the text input and focuses it. Sort cycles
 * Globals.options.SortPuzzles through 0, 1, 2 and back to 0, updates the icon, resets the saved
 * scroll position and asks the packs behaviour to re-sort, telling it whether the search input is
 * showing.
 */
using UnityEngine;

public class PackHeader : NorvitiaMonoBehaviour
{
    public tk2dTextMesh LabelHeader;
    public tk2dTextMesh LabelProgress;
    public tk2dTextMesh LabelInfo;
    public Keytk2dUITextInput TextInput;
    public tk2dTextMesh LabelTextCursor;
    public GameObject GoButtonSearch;
    public GameObject GoButtonSort;
    public tk2dSprite SpriteButtonSort;

    public void ButtonSearch()
    {
        TextInput.gameObject.transform.gameObject.SetActive(true);
        TextInput.SetFocus();
    }

    public void ButtonSort()
    {
        ChangeSort();
        SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
        SceneMain.Instance.ThePacksBehaviour.UpdateSortList(TextInput.gameObject.transform.gameObject.activeSelf);
    }

    /// <summary>
    /// Values outside 0 to 2 are left unchanged, and SetSortSprite then passes an empty sprite
    /// name.
    /// </summary>
    public void ChangeSort()
    {
        switch (Globals.options.SortPuzzles)
        {
            case 0: Globals.options.SortPuzzles = 1; break;
            case 1: Globals.options.SortPuzzles = 2; break;
            case 2: Globals.options.SortPuzzles = 0; break;
        }
        SetSortSprite();
    }

    public void SetSortSprite()
    {
        string spriteName = "";
        switch (Globals.options.SortPuzzles)
        {
            case 0: spriteName = "icon-sortnew"; break;
            case 1: spriteName = "icon-sortaz"; break;
            case 2: spriteName = "icon-sortpercentage"; break;
        }
        SpriteButtonSort.SetSprite(spriteName);
    }
}
