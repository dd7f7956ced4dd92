using UnityEngine;

/// <summary>
/// Task-list entry bound to one character.
/// </summary>
public class UiTodoCharacterStatusElement : UiTodoElement
{
    public Character Character { get; private set; }

    public void SetCharacter(Character character)
    {
        this.Character = character;
    }
}
