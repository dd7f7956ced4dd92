/*
 * Rebuilds the image-select list so it holds only project icons whose path starts with the sketch
 * prefix. Existing icon items are destroyed first. Then the database icon list is filtered, and
 * one select item is created for each match. Clicking an item passes its path to the selection
 * callback and closes the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTextEventSketchSelectWindow : UiImageSelectWindow
{

    private string _sketchPrefix = "GUI_Sketch_";

    private List<IconPath> _iconPaths = new List<IconPath>();

    protected override void LoadIconsFromDbandFolder()
    {
        for (int i = 0; i < _uiIcons.Count; i++)
        {
            Destroy(_uiIcons[i].gameObject);
        }
        _uiIcons.Clear();
        _iconPaths.Clear();
        var iconPaths = StaticTagFinder.IODatabase.ProjectIcons;

        for (int i = 0; i < iconPaths.Count; i++) {
            string path = iconPaths[i].Path;
            // The length must be strictly greater, so a path that is exactly the prefix and
            // nothing else is skipped.
            if(path.Length > _sketchPrefix.Length) {
                string extractedString = path.Substring(0, _sketchPrefix.Length);
                if(extractedString == _sketchPrefix) {
                    _iconPaths.Add(iconPaths[i]);
                }
            }
        }

        for (int i = 0; i < _iconPaths.Count; i++)
        {
            var go = Instantiate(UiItemIconSelectPrefab, IconsHolder);
            _uiIcons.Add(go);
            // The path is copied into a local so that each click callback captures its own value
            // rather than reading the shared loop index when it is clicked.
            string path = _iconPaths[i].Path;
            go.Init(_iconPaths[i], () => {
                SelectSketch(path);
            });
        }
    }

    private void SelectSketch(string path) {
        if(_onIconSelected != null) {
            _onIconSelected(path);
        }
        CloseWindow();
    }
}
