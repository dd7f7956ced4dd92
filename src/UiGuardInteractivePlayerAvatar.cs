/*
 * Avatar item that keeps its character and shows that character's avatar sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiGuardInteractivePlayerAvatar : MonoBehaviour
{
    public CharacterAction Character { get; private set; }
    public Image AvatarImage;

    public void Init(CharacterAction character)
    {
        Character = character;
        AvatarImage.sprite = Character.Character.Avatar;
    }
}
