/*
 * Builds a toggleable preview for each character and collects the selected ids. Start creates the
 * previews under Holder once. Each preview reports its toggle changes back here, and
 * AcceptSelection hides the panel and passes the id list to CharactersSelectionManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiCharacterSelectionManager : MonoBehaviour
{
    public UiCharacterSelectionPreview UiCharacterSelectionPreviewPrefab;
    public GameObject Holder;
    /// <summary>
    /// Keeps Start from creating the previews a second time.
    /// </summary>
    private bool _isInitialized;
    private List<uint> _selected = new List<uint>();

    private void Start()
    {
        if (!_isInitialized)
        {
            List<CharacterData> charactersData = StaticTagFinder.CharactersSelectionManager.GetAllCharactersData();
            for (int i = 0; i < charactersData.Count; i++)
            {
                UiCharacterSelectionPreview preview = Instantiate(UiCharacterSelectionPreviewPrefab);
                preview.transform.SetParent(Holder.transform);
                // Sets the scale back to one after the preview is reparented under Holder.
                preview.transform.localScale = Vector3.one;
                preview.Initialize(charactersData[i], this);
            }

            _isInitialized = true;
        }
    }

    public void ToggleSelection()
    {
        Holder.SetActive(!Holder.activeSelf);
    }

    public void OnToggleStateChanged(bool state, UiCharacterSelectionPreview preview)
    {
        if (state)
        {
            _selected.Add(preview.Id);
        }
        else
        {
            // Remove takes out only the first matching id.
            _selected.Remove(preview.Id);
        }
    }

    public void AcceptSelection()
    {
        Holder.SetActive(false);
        StaticTagFinder.CharactersSelectionManager.SetSelectedCharacters(_selected);
    }
}
