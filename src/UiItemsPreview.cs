using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hover preview of a pile's contents next to its editor button: one miniature per entry of the
/// pile's item list, lootpacks included. Each Init rebuilds the miniatures from the pile data.
/// </summary>
public class UiItemsPreview : MonoBehaviour
{
    public Transform ItemsHolder;
    public UiMiniaturePileItem UiMiniaturePileItemPrefab;

    private readonly List<UiMiniaturePileItem> _uiMiniatures = new List<UiMiniaturePileItem>();

    public void Init(PileBaseData pileData)
    {
        Clear();

        for (int i = 0; i < pileData.Items.Count; i++)
        {
            UiMiniaturePileItem uiMiniature = Instantiate(UiMiniaturePileItemPrefab, ItemsHolder);
            uiMiniature.Init(pileData.Items[i]);
            _uiMiniatures.Add(uiMiniature);
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void Clear()
    {
        for (int i = 0; i < _uiMiniatures.Count; i++)
        {
            if (_uiMiniatures[i] != null)
            {
                Destroy(_uiMiniatures[i].gameObject);
            }
        }

        _uiMiniatures.Clear();
    }
}
