/*
 * Lets the user pick an item icon from a grid of UiItemIconSelect entries. The first OpenWindow
 * stores the item database and builds the grid; later opens reuse it and only update which entry
 * is selected. Clicking an entry passes its path to EditorItemsController.ChangeIcon.
 */
using System.Collections.Generic;
using static EditorSTF;
using UnityEngine;

public class UiItemIconSelectWindow : MonoBehaviour
{
    public UiItemIconSelect UiItemIconSelectPrefab;
    public Transform IconsHolder;

    private Dictionary<string, Sprite> _icons = new Dictionary<string, Sprite>();
    private bool _iconsInitialized = false;
    private List<UiItemIconSelect> _uiIcons = new List<UiItemIconSelect>();
    private ItemDatabase _itemDB;


    public void OpenWindow(ItemDatabase itemDB, string selectedIconPath)
    {
        // The grid is built only on the first open; the itemDB passed on later calls is ignored,
        // and RefreshWindow is how the grid is rebuilt.
        if (!this._iconsInitialized)
        {
            this._itemDB = itemDB;
            LoadIconsFromDbandFolder();

            this._iconsInitialized = true;   
        }

        // Marks only the entries whose Path exactly matches selectedIconPath; every other entry is
        // unselected.
        for (int i = 0; i < _uiIcons.Count; i++)
        {
            _uiIcons[i].IsSelected = selectedIconPath == _uiIcons[i].Path;
        }

        transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Relies on _itemDB having been set by an earlier OpenWindow.
    /// </summary>
    public void RefreshWindow()
    {
        LoadIconsFromDbandFolder();
    }

    /// <summary>
    /// Destroys the existing entries, reinitializes the database from EditorSTF.ModData, and
    /// creates one entry for each icon returned by GetAllIcons.
    /// </summary>
    private void LoadIconsFromDbandFolder()
    {
        for (int i = 0; i < this._uiIcons.Count; i++)
        {
            Destroy(_uiIcons[i].gameObject);
        }
        this._uiIcons.Clear();
        
        this._itemDB.ClearAndInitAgainItemDb(EditorSTF.ModData);
        this._icons = this._itemDB.GetAllIcons();

        foreach (var iconPair in this._icons)
        {
            UiItemIconSelect label = Instantiate(this.UiItemIconSelectPrefab, this.IconsHolder);
            this._uiIcons.Add(label);
            label.Init(iconPair, () =>
            {
                // Each callback captures its own pair, so it reports that icon's path.
                EditorSTF.EditorItemsController.ChangeIcon(iconPair.Key);
            });
        }
    }

    public void CloseWindow()
    {
        this.gameObject.SetActive(false);
    }
}
