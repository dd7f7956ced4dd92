/*
 * Guard widget that also shows one avatar per character under AvatarsHolder. ShowAvatar
 * instantiates and records an avatar, HideAvatar destroys the first one matching a character, and
 * HideAllAvatars clears them all; characters are compared by reference.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections.Generic;

public class UiGuardInteractiveObject : UiBaseInteractiveObject
{
    public Transform AvatarsHolder;
    public UiGuardInteractivePlayerAvatar playerAvatarPrefab;

    public List<UiGuardInteractivePlayerAvatar> PlayerAvatars = new List<UiGuardInteractivePlayerAvatar>();

    public void ShowAvatar(CharacterAction character)
    {
        // There is no duplicate check: calling this twice for one character shows two avatars, and
        // HideAvatar removes only one of them.
        UiGuardInteractivePlayerAvatar newPlayerAvatar = Instantiate(playerAvatarPrefab, AvatarsHolder);
        newPlayerAvatar.Init(character);
        PlayerAvatars.Add(newPlayerAvatar);
    }

    public void HideAllAvatars()
    {
        // Iterating backwards means RemoveAt never shifts an entry not yet visited.
        for (int i = PlayerAvatars.Count-1; i >= 0; i--)
        {
            UiGuardInteractivePlayerAvatar elemnet = PlayerAvatars[i];
            PlayerAvatars.RemoveAt(i);
            Destroy(elemnet.gameObject);
        }
    }

    public void HideAvatar(CharacterAction character)
    {
        int index = PlayerAvatars.FindIndex(x => x.Character == character);

        if (index >= 0)
        {
            UiGuardInteractivePlayerAvatar elemnet = PlayerAvatars[index];
            PlayerAvatars.RemoveAt(index);
            Destroy(elemnet.gameObject);
        }
    }

    public bool HaveDisplayedCharacterAvatar(CharacterAction character)
    {
        return PlayerAvatars.Exists(x => { return x.Character == character; });
    }
}
