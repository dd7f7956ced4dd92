/*
 * Picks an icon set for a bastion pack. On first open, it lists the project icons whose path
 * starts with the bastion prefix and ends with the default suffix, one clickable row each. When an
 * icon is selected, the matching good and bad paths are derived from its default path and shown in
 * a preview. Accept calls whichever callback is set, then closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiBastionIconSelectWindow : UiImageSelectWindow
{
    /// <summary>
    /// Default-variant path of the highlighted icon; the good and bad paths are derived from it.
    /// </summary>
    private string _selectedIcon = string.Empty;
    private List<IconPath> _iconPaths = new List<IconPath>();

    private string _iconPrefix = "GUI_Bastion_";
    private string _defaultSuffix = "_Default";
    private string _goodSuffix = "_Good";
    private string _badSuffix = "_Bad";
    private BastionPackIconPaths _currentIconPaths;
    public Image UiPreview;

    public void OpenWindow(System.Action<BastionPackIconPaths> onIconsSelected, BastionPackIconPaths paths)
    {
        _onIconsSelected = onIconsSelected;
        // Preselects the pack's current default icon. Icons are loaded only the first time any
        // window is opened.
        _selectedIcon = paths.Default;
        if(!_iconsInitialized)
        {
            LoadIconsFromDbandFolder();
            _iconsInitialized = true;
        }

        InitScreenBlock();
        RefreshSelections();
        gameObject.SetActive(true);

    }

    private event System.Action<BastionPackIconPaths> _onIconsSelected;

    public void SelectIcon(string path)
    {
        Debug.Log("selected: " + path);
        _selectedIcon = path;
        RefreshSelections();
    }

    protected override void LoadIconsFromDbandFolder()
    {
        for (int i = 0; i < _uiIcons.Count; i++)
        {
            Destroy(_uiIcons[i].gameObject);
        }

        _uiIcons.Clear();

        List<IconPath> projectIconsFromResources = StaticTagFinder.IODatabase.ProjectIcons;

        for (int k = 0; k < projectIconsFromResources.Count; k++)
        {
            string path = projectIconsFromResources[k].Path;
            // Keeps only paths that start with the prefix and end with the default suffix and that
            // are longer than both together. For example, "GUI_Bastion_X_Default" passes, while
            // "GUI_Bastion_X_Good" and "GUI_Bastion__Default" do not.
            if (path.Length > _iconPrefix.Length)
            {
                string firstPart = path.Substring(0, _iconPrefix.Length);
                if (firstPart == _iconPrefix && path.Length > _iconPrefix.Length + _defaultSuffix.Length)
                {
                    string lastPart = path.Substring(path.Length - _defaultSuffix.Length);
                    if (lastPart == _defaultSuffix)
                    {
                        _iconPaths.Add(projectIconsFromResources[k]);
                    }
                }
            }
        }

        for (int j = 0; j < _iconPaths.Count; j++)
        {
            UiItemIconSelect ui = Instantiate(UiItemIconSelectPrefab, IconsHolder);
            _uiIcons.Add(ui);
            // Copied into a per-iteration local so each row's click handler selects its own path.
            string id = _iconPaths[j].Path;
            ui.Init(_iconPaths[j], delegate
            {
                SelectIcon(id);
            });
        }
    }

    private void RefreshSelections()
    {
        for (int i = 0; i < _uiIcons.Count; i++)
        {
            UiItemIconSelect ui = _uiIcons[i];
            // An icon counts as selected only while it sits directly under IconsHolder and its
            // path equals the selection.
            if(ui.transform.parent.GetInstanceID() == IconsHolder.GetInstanceID()
                && ui.Path == _selectedIcon)
            {
                ui.IsSelected = true;
            }
            else
            {
                ui.IsSelected = false;
            }
        }
        SetPreviewButton();
    }

    private void SetPreviewButton()
    {
        _currentIconPaths = new BastionPackIconPaths();
        _currentIconPaths.Default = _selectedIcon;
        // Strips the length of "_Default" (8 characters) from the end and appends each suffix.
        // "GUI_Bastion_X_Default" gives "GUI_Bastion_X_Good" and "GUI_Bastion_X_Bad". Paths no
        // longer than the 12-character prefix leave Good and Bad unset.
        if (_selectedIcon != null && _selectedIcon.Length > _iconPrefix.Length)
        {
            _currentIconPaths.Good = _selectedIcon.Remove(_selectedIcon.Length - _defaultSuffix.Length) + _goodSuffix;
            _currentIconPaths.Bad = _selectedIcon.Remove(_selectedIcon.Length - _defaultSuffix.Length) + _badSuffix;
        }
        UiPreview.sprite = StaticTagFinder.IODatabase.GetIconForPath(_currentIconPaths.Default); 
    }

    public void AcceptClick()
    {
        // A single-path callback from the base window takes precedence. The whole path set is
        // passed only when that callback is null.
        if (_onIconSelected != null)
        {
            _onIconSelected(_selectedIcon);
        }
        else if (_onIconsSelected != null)
        {
            _onIconsSelected(_currentIconPaths);
        }
        CloseWindow();
    }

    public void CancelClick()
    {
        CloseWindow();
    }
}
