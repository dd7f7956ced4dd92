/*
 * Builds a grid of character slots from alternating row prefabs, filling each row's fields in
 * order and marking a character unlocked when its id appears in the unlocked list. The spawned
 * rows are kept so that selection can be read, made interactable or cleared across all of them,
 * and each row passes those calls on to its own fields. After the build, a coroutine waits two
 * frames, turns the layout group off and reverses the order of the children.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UiNewGamePlusSingleCharacters : MonoBehaviour
{
    public UiNewGamePlusSingleCharactersRow TrippleRowModel;
    public UiNewGamePlusSingleCharactersRow DoubleRowModel;
    public VerticalLayoutGroup Layout;

    private List<UiNewGamePlusSingleCharactersRow> _rows = new List<UiNewGamePlusSingleCharactersRow>();

    /// <summary>
    /// Flips on every spawn, so rows alternate triple, double, triple, starting with the triple
    /// model.
    /// </summary>
    private bool _lastWasTripple;


    public void CreateCharactersGrid(List<CharacterBaseData> characters, uint[] unlockedCharacters, Action onCharacterSelected, Action onCharacterDeselected)
    {
        // A first row is spawned before the loop, so an empty character list still leaves one row.
        // If the triple prefab holds three fields and the double holds two, seven characters fill
        // rows of 3, 2 and 2, and the last triple row keeps one field empty.
        var currentRow = SpawnRow();
        for (int i = 0; i < characters.Count; i++)
        {
            if (currentRow.IsFull)
            {
                currentRow = SpawnRow();
            }
            bool isUnlocked = Array.Exists(unlockedCharacters, element => element == characters[i].Id);

            currentRow.Setup(characters[i], isUnlocked, onCharacterSelected, onCharacterDeselected);
        }

        // StartCoroutine cannot run on an inactive GameObject, so the reorder is skipped while the
        // grid is hidden.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DelayedLayoutGroupReorder());
        }
    }


    private System.Collections.IEnumerator DelayedLayoutGroupReorder()
    {
        // The two end-of-frame waits let the layout group place the new rows before it is
        // disabled, so their positions stay fixed while the sibling order changes.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Layout.enabled = false;
        foreach (var child in transform.GetAllDirectChildsArray())
        {
            // Each returned child is moved to the front in turn, which reverses their order
            // relative to the order returned.
            child.SetAsFirstSibling();
        }
    }


    private UiNewGamePlusSingleCharactersRow SpawnRow()
    {
        var prefab = _lastWasTripple ? DoubleRowModel : TrippleRowModel;
        _lastWasTripple = !_lastWasTripple;
        // The clone takes the model's parent and active state, so it is activated explicitly.
        var spawnedRow = Instantiate(prefab, prefab.transform.parent);
        spawnedRow.gameObject.SetActive(true);
        _rows.Add(spawnedRow);
        return spawnedRow;
    }


    public List<uint> GetSelectedCharacters()
    {
        var characters = new List<uint>();
        for (int i = 0; i < _rows.Count; i++)
        {
            characters.AddRange(_rows[i].GetSelectedCharacters());
        }
        return characters;
    }


    public void SetTogleInteractable(bool state)
    {
        for (int i = 0; i < _rows.Count; i++)
        {
            _rows[i].SetTogleInteractable(state);
        }
    }


    public void DisableAll()
    {
        for (int i = 0; i < _rows.Count; i++)
        {
            _rows[i].DisableAll();
        }
    }
}

public class UiNewGamePlusSingleCharactersRow : MonoBehaviour
{
    public UiNewGamePlusSingleCharacterField[] Characters;

    /// <summary>
    /// Index of the last field set up, where -1 means the row is empty. Setup must not be called
    /// once IsFull is true, and CreateCharactersGrid checks this before each call.
    /// </summary>
    private int _lastFilled = -1;

    public bool IsFull
    {
        get
        {
            // Fields fill in index order, so the last field being filled means every field is.
            return Characters[Characters.Length - 1].IsFilled;
        }
    }

    public void Setup(CharacterBaseData data, bool isUnlocked, Action onCharacterSelected, Action onCharacterDeselected)
    {
        _lastFilled++;
        Characters[_lastFilled].Setup(data, isUnlocked, onCharacterSelected, onCharacterDeselected);
    }


    public void SetTogleInteractable(bool state)
    {
        for (int i = 0; i < Characters.Length; i++)
        {
            Characters[i].SetTogleInteractable(state);
        }
    }


    public List<uint> GetSelectedCharacters()
    {
        var characters = new List<uint>();
        for (int i = 0; i < Characters.Length; i++)
        {
            if (Characters[i].CharacterToggle.isOn)
            {
                characters.Add(Characters[i].CharacterId);
            }
        }

        return characters;
    }

    public void DisableAll()
    {
        for (int i = 0; i < Characters.Length; i++)
        {
            // Setting isOn through the property raises each toggle's value-changed event, so any
            // handlers on the fields run as well.
            Characters[i].CharacterToggle.isOn = false;
        }
    }

}
