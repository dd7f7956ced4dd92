/*
 * Pop-up that lets the user pick an icon and a background for an interaction button and shows a
 * live preview of the result. On the first open it splits the project's icon paths into icon and
 * background lists by prefix, leaves out pressed and highlighted variants by suffix, and spawns
 * one selectable entry per path. Selecting an entry updates the chosen path, re-marks the selected
 * entries and rebuilds the preview and _currentIconPaths. AcceptClick delivers the result to
 * whichever target the last OpenWindow overload set up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiInteractionIconSelectWindow : UiImageSelectWindow
{
    public UiInteractionButton UiInteractionButtonPrefab;
    public Transform PreviewButtonHolder;

    private UiInteractionButton _uiPreviewButton;
    private BuildingComponentDataBase _buildingComponentData;
    private UiBuildingComponentEditWindow _controller;
    private BuildingBaseData _buildingBaseData;
    private InteractiveButtonIconPaths _currentIconPaths;

    private List<IconPath> _iconPaths = new List<IconPath>();
    private List<IconPath> _backgroudnPaths = new List<IconPath>();

    /// <summary>
    /// Each OpenWindow overload clears the callbacks it does not use, so AcceptClick never reaches
    /// a target left over from an earlier open.
    /// </summary>
    private event Action<InteractiveButtonIconPaths> _onIconsSelected;

    private string _iconPrefix { get { return StaticTagFinder.IODatabase.IconPrefix; } }
    private string _backgroundPrefix { get { return StaticTagFinder.IODatabase.BackgroundPrefix; } }
    private string _backgroundPrefix2 { get { return StaticTagFinder.IODatabase.BackgroundPrefix2; } }
    private string _highlightedSuffix { get { return StaticTagFinder.IODatabase.IconHighlightedSuffix; } }
    private string _pressedSuffix { get { return StaticTagFinder.IODatabase.IconPressedSuffix; } }

    private string _selectedIcon = string.Empty;
    private string _selectedBackground = string.Empty;

    /// <summary>
    /// RefreshSelections runs before the window is shown, so _currentIconPaths already holds the
    /// starting paths if Accept is clicked at once.
    /// </summary>
    public void OpenWindow(Action<InteractiveButtonIconPaths> onIconsSelected, InteractiveButtonIconPaths paths)
    {
        _onIconSelected = null;
        _onIconsSelected = onIconsSelected;
        _selectedIcon = paths.IconDefaultPath;
        _selectedBackground = paths.BackgroundPath;
        if (!_iconsInitialized)
        {
            LoadIconsFromDbandFolder();
            _iconsInitialized = true;
        }
        InitScreenBlock();
        RefreshSelections();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets up the third Accept path, which writes the choice back into the building component data
    /// and re-initializes the edit window.
    /// </summary>
    public void OpenWindow(UiBuildingComponentEditWindow controller, BuildingComponentDataBase buildingComponentBaseData, BuildingBaseData buildingBaseData)
    {
        _onIconSelected = null;
        _onIconsSelected = null;
        _buildingBaseData = buildingBaseData;
        _controller = controller;
        _buildingComponentData = buildingComponentBaseData;
        if (!_iconsInitialized)
        {
            LoadIconsFromDbandFolder();
            _iconsInitialized = true;
        }
        InitScreenBlock();
        _selectedIcon = _buildingComponentData.IconDefaultPath;
        _selectedBackground = _buildingComponentData.BackgroundDefaultPath;
        RefreshSelections();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Destroys the spawned entries and clears both path lists before refilling, so RefreshWindow
    /// does not duplicate entries.
    /// </summary>
    protected override void LoadIconsFromDbandFolder()
    {
        for (int i = 0; i < _uiIcons.Count; i++)
        {
            Destroy(_uiIcons[i].gameObject);
        }
        _uiIcons.Clear();
        _iconPaths.Clear();
        _backgroudnPaths.Clear();

        List<IconPath> paths = StaticTagFinder.IODatabase.ProjectIcons;
        for (int i = 0; i < paths.Count; i++)
        {
            string path = paths[i].Path;
            // Strict length tests: a path exactly equal to a prefix is ignored. A suffix is
            // checked only when the path is longer than prefix plus suffix. For example, with a
            // prefix of 5 characters and a suffix of 3, an 8-character path is kept without any
            // suffix test.
            if(path.Length > _iconPrefix.Length)
            {
                string prefixInString = path.Substring(0, _iconPrefix.Length);
                if(prefixInString == _iconPrefix)
                {
                    if(path.Length > _iconPrefix.Length + _pressedSuffix.Length)
                    {
                        string sufixInString = path.Substring(path.Length - _pressedSuffix.Length);
                        // The continue skips the rest of the loop body for this path, so a pressed
                        // or highlighted icon variant is never checked against the background
                        // prefixes either.
                        if (sufixInString == _pressedSuffix)
                            continue;
                    }

                    if (path.Length > _iconPrefix.Length + _highlightedSuffix.Length)
                    {
                        string sufixInString = path.Substring(path.Length - _highlightedSuffix.Length);
                        if (sufixInString == _highlightedSuffix)
                            continue;
                    }
                    _iconPaths.Add(paths[i]);
                }                
            }
            // Not an else branch: a path matching both an icon prefix and a background prefix goes
            // into both lists.
            if (path.Length > _backgroundPrefix.Length)
            {
                string prefixInString = path.Substring(0, _backgroundPrefix.Length);
                if (prefixInString == _backgroundPrefix)
                {
                    if (path.Length > _backgroundPrefix.Length + _pressedSuffix.Length)
                    {
                        string sufixInString = path.Substring(path.Length - _pressedSuffix.Length);
                        if (sufixInString == _pressedSuffix)
                            continue;
                    }

                    if (path.Length > _backgroundPrefix.Length + _highlightedSuffix.Length)
                    {
                        string sufixInString = path.Substring(path.Length - _highlightedSuffix.Length);
                        if (sufixInString == _highlightedSuffix)
                            continue;
                    }
                    _backgroudnPaths.Add(paths[i]);
                }
            }
            if (path.Length > _backgroundPrefix2.Length)
            {
                string prefixInString = path.Substring(0, _backgroundPrefix2.Length);
                if (prefixInString == _backgroundPrefix2)
                {
                    if (path.Length > _backgroundPrefix2.Length + _pressedSuffix.Length)
                    {
                        string sufixInString = path.Substring(path.Length - _pressedSuffix.Length);
                        if (sufixInString == _pressedSuffix)
                            continue;
                    }

                    if (path.Length > _backgroundPrefix2.Length + _highlightedSuffix.Length)
                    {
                        string sufixInString = path.Substring(path.Length - _highlightedSuffix.Length);
                        if (sufixInString == _highlightedSuffix)
                            continue;
                    }
                    // A path matching both background prefixes is added to the background list
                    // twice.
                    _backgroudnPaths.Add(paths[i]);
                }
            }
        }

        for (int i = 0; i < _iconPaths.Count; i++)
        {
            UiItemIconSelect iconSelect = Instantiate(UiItemIconSelectPrefab, IconsHolder);
            _uiIcons.Add(iconSelect);
            // The path is copied into a variable declared inside the loop, so each closure
            // captures its own entry's path.
            string path = _iconPaths[i].Path;
            iconSelect.Init(_iconPaths[i], () => SelectIcon(path));
        }

        for (int i = 0; i < _backgroudnPaths.Count; i++)
        {
            UiItemIconSelect iconSelect = Instantiate(UiItemIconSelectPrefab, BackgroundsHolder);
            _uiIcons.Add(iconSelect);
            string path = _backgroudnPaths[i].Path;
            iconSelect.Init(_backgroudnPaths[i], () => SelectBackground(path));
        }
    }
    
    public void SelectBackground(string path)
    {
        _selectedBackground = path;
        Debug.Log("select background: " + path);
        RefreshSelections();
    }

    public void SelectIcon(string path)
    {
        Debug.Log("selected: " + path);
        _selectedIcon = path;
        RefreshSelections();
    }

    /// <summary>
    /// Icons and backgrounds are told apart by their parent container, not by path. The same path
    /// can therefore be selected in one list and unselected in the other.
    /// </summary>
    private void RefreshSelections()
    {
        for (int i = 0; i < _uiIcons.Count; i++)
        {
            UiItemIconSelect icon = _uiIcons[i];
            if (icon.transform.parent.GetInstanceID() == IconsHolder.GetInstanceID() && icon.Path == _selectedIcon)
            {
                icon.IsSelected = true;
            }
            else if(icon.transform.parent.GetInstanceID() == BackgroundsHolder.GetInstanceID() && icon.Path == _selectedBackground)
            {
                icon.IsSelected = true;
            }
            else
            {
                icon.IsSelected = false;
            }
        }
        SetPreviewButton();
    }

    /// <summary>
    /// Priority order: the single-icon callback, then the icon-set callback, then the building
    /// component data. The last branch relies on the three-argument OpenWindow having set
    /// _buildingComponentData, _controller and _buildingBaseData.
    /// </summary>
    public void AcceptClick()
    {
        if(_onIconSelected != null)
        {
            _onIconSelected.Invoke(_selectedIcon);
        }
        else if (_onIconsSelected != null)
        {
            _onIconsSelected.Invoke(_currentIconPaths);
        }
        else
        {

            _buildingComponentData.IconDefaultPath = _selectedIcon;
            // Only the default paths are chosen by the user. The highlighted and pressed variants
            // are derived from them by the database.
            _buildingComponentData.IconHighlightedPath = StaticTagFinder.IODatabase.GetHighlightedIconPath(_selectedIcon);
            _buildingComponentData.IconPressedPath = StaticTagFinder.IODatabase.GetPressedIconPath(_selectedIcon);

            _buildingComponentData.BackgroundDefaultPath = _selectedBackground;
            _buildingComponentData.BackgroundHighlightedPath = StaticTagFinder.IODatabase.GetHighlightedIconPath(_selectedBackground);
            _buildingComponentData.BackgroundPressedPath = StaticTagFinder.IODatabase.GetPressedIconPath(_selectedBackground);

            _controller.Init(_buildingBaseData);
        }
        CloseWindow();
    }

    public void CancelClick()
    {
        CloseWindow();
    }

    /// <summary>
    /// The preview button is created on first use and reused after that. _currentIconPaths is
    /// rebuilt as a new object on every call, so an object already passed to a callback is not
    /// changed later.
    /// </summary>
    private void SetPreviewButton()
    {
        _currentIconPaths = new InteractiveButtonIconPaths();
        _currentIconPaths.IconDefaultPath = _selectedIcon;
        _currentIconPaths.IconHighlightedPath = StaticTagFinder.IODatabase.GetHighlightedIconPath(_selectedIcon);
        _currentIconPaths.IconPressedPath = StaticTagFinder.IODatabase.GetPressedIconPath(_selectedIcon);
        // Unlike the icon, the background gets no derived highlighted or pressed paths here.
        _currentIconPaths.BackgroundPath = _selectedBackground;

        if (_uiPreviewButton == null)
        {
            _uiPreviewButton = Instantiate(UiInteractionButtonPrefab, PreviewButtonHolder);
        }

        _uiPreviewButton.SetButtonSprites(_currentIconPaths, null, null);
    }
}
