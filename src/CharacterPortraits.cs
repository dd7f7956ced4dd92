/*
 * Bundles a character's portrait sprites by id and falls back to Selected when no highlighted
 * variant is assigned.
 */
using UnityEngine;

[System.Serializable]
public class CharacterPortraits
{
    public int Id;
    public Sprite Default;
    public Sprite Obscured;
    public Sprite Selected;
    [SerializeField]
    private Sprite _selectedHighlighted;

    public CharacterPortraits()
    {
    }

    public Sprite SelectedHighlighted => _selectedHighlighted == null ? Selected : _selectedHighlighted;
}
