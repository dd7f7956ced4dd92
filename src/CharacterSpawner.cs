using System.Collections.Generic;
using UnityEngine;

public class CharacterSpawner : MonoBehaviour, ITriggerActivator
{
    public CharacterData CharData { get; private set; }

    private void OnDestroy()
    {
        UnregisterObject();
    }

    /// <summary>
    /// Must run before anything that reads CharData, because registration happens immediately.
    /// </summary>
    public void Init(CharacterData charData)
    {
        CharData = charData;
        RegisterObject();
    }

    public void RegisterObject()
    {
        if(CharData.TriggerEffects.Count > 1)
        {
            //Sets each effect to have seperate values, by default they share values so that they can be controlled in editor too
            int reqCount = CharData.TriggerEffects[0].ActivationRequirements.Count;

            for (int i = 1; i < CharData.TriggerEffects.Count; i++)
            {
                CharData.TriggerEffects[i].ActivationRequirements = new List<TodoRequirement>();
                for (int j = 0; j < reqCount; j++)
                {
                    CharData.TriggerEffects[i].ActivationRequirements.Add(new TodoRequirement(CharData.TriggerEffects[0].ActivationRequirements[j]));
                }
            }
        }

        for (int i = 0; i < CharData.TriggerEffects.Count; i++)
        {
            CharData.TriggerEffects[i].TryToRegisterToTaskManager(this, StaticTagFinder.TodoManager);
        }
    }

    public void UnregisterObject()
    {
        // The null check covers a manager that no longer exists, and Contains covers a spawner
        // that was never listed.
        if (StaticTagFinder.InteractiveObjectManager != null && StaticTagFinder.InteractiveObjectManager.CharacterSpawners.Contains(this))
        {
            StaticTagFinder.InteractiveObjectManager.CharacterSpawners.Remove(this);
        }

        for (int i = 0; i < CharData.TriggerEffects.Count; i++)
        {
            CharData.TriggerEffects[i].TryToUnregisterFromTaskManager(this, StaticTagFinder.TodoManager);
        }
    }

    /// <summary>
    /// The index argument is ignored; only the effect type selects the action.
    /// </summary>
    public void Activate(TriggerEffectType triggerEffect, int index)
    {
        OnNodeActivated(triggerEffect);
    }

    private void OnNodeActivated(TriggerEffectType effectType)
    {
        switch (effectType)
        {
            case TriggerEffectType.Despawn:
                TryDespawn();
                break;
            case TriggerEffectType.Kill:
                TryKill();
                break;
            case TriggerEffectType.SetAsActor:
                TrySetAsActor();
                break;
            case TriggerEffectType.SetAsPlayable:
                TrySetAsPlayable();
                break;
            // Other effect types do nothing on this spawner.
            default:
                break;
        }
    }

    private void TryDespawn()
    {
        Debug.Log("[TRIGGER SYSTEM] Try despawn character ID: " + CharData.Id);
        Character foundCharacter = GetCharacterWithId(CharData.Id);

        if (foundCharacter != null)
        {
            // Despawn marks the death as Despawned and sends no notification.
            foundCharacter.Kill(DeathType.Despawned, NotificationType.None, false);
        }
    }

    private void TryKill()
    {
        Debug.Log("[TRIGGER SYSTEM] Try kill character ID: " + CharData.Id);
        Character foundCharacter = GetCharacterWithId(CharData.Id);
        // Only a living character is killed, but the spawner object is destroyed in every case,
        // which runs OnDestroy and unregisters its trigger effects.
        if (foundCharacter != null && foundCharacter.IsAlive)
        {
            foundCharacter.Kill(DeathType.Killed, NotificationType.DeathKilled, true);
        }
        Destroy(gameObject);
    }

    private void TrySetAsActor()
    {
        Debug.Log("[TRIGGER SYSTEM] Try set as NPC character ID: " + CharData.Id);
        Character foundCharacter = GetCharacterWithId(CharData.Id);

        //If found character is null, that means it isn't in the scene possibly because it was scavenged and the trigger system is adding a new npc
        if(foundCharacter == null)
        {
            // Flags are reset before creation so the new character starts as a live actor rather
            // than a playable or dead one.
            CharData.IsPlayableAtStart = false;
            CharData.IsActorAtStart = true;
            CharData.IsDead = false;

            foundCharacter = StaticTagFinder.CharactersManager.CreateCharacter(CharData, false);
        }

        // Only a living playable character that is not yet an actor is switched; a character that
        // is already an actor is left alone.
        if(!foundCharacter.IsActor && foundCharacter.IsPlayable && foundCharacter.IsAlive)
        {
            StaticTagFinder.CharactersRefManager.SetCharacterAs(foundCharacter, CharacterType.Actor);
        }
    }

    private void TrySetAsPlayable()
    {
        Character foundCharacter = GetCharacterWithId(CharData.Id);
        bool isNew = false;
        
        //Player is making its first appearance, has to be created before the manager can set it. The save row has to be manualy updated, other wise the isSpawned, wont be assigned correctly and death via siege will break
        if (foundCharacter == null)
        {
            isNew = true;

            CharData.IsPlayableAtStart = true;
            CharData.IsActorAtStart = false;
            CharData.IsDead = false;
            foundCharacter = StaticTagFinder.CharactersManager.CreateCharacter(CharData, false);

            ISaveGameTable characterSaveGameTable = StaticTagFinder.SaveGameSystem.GetSaveGameTableOfType(SaveObjectType.Character);
            // Links the new character to the save row with its id; if several rows share the id,
            // the last one in the table wins.
            for (int i = 0; i < characterSaveGameTable.Rows.Count; i++)
            {
                CharacterSaveGameRow charSaveGameRow = characterSaveGameTable.Rows[i] as CharacterSaveGameRow;
                if (charSaveGameRow.Id == CharData.Id)
                {
                    foundCharacter.CharacterSaveGameRow = charSaveGameRow;
                }
            }            
        }

        // An existing character that is alive but not playable is handed over from the scene and
        // also counts as new for the notification.
        if (!foundCharacter.IsPlayable && foundCharacter.IsAlive)
        {
            StaticTagFinder.CharactersManager.GiveCharacterFromScene(foundCharacter);
            isNew = true;
        }

        // Called for new and existing characters alike.
        foundCharacter.TrySetNewSetAsPlayableIndex();

        if (isNew)
        {
            // In scavenge mode the new-character notification is queued for the start of the next
            // day; otherwise it is shown at once.
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                StaticTagFinder.UiNotificationsManager.TryAddNotificationOnStartNewDay(NotificationType.NewCharacter, foundCharacter.transform, foundCharacter, null);
            }
            else
            {
                StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.NewCharacter, foundCharacter.transform, foundCharacter, null, 0f);
            }
        }
    }

    /// <summary>
    /// Linear search over all referenced characters; returns the first with the id, or null when
    /// none matches.
    /// </summary>
    private Character GetCharacterWithId(uint id)
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.All);

        for (int i = 0; i < characters.Count; i++)
        {
            if (id == characters[i].Id)
            {
                return characters[i];
            }
        }

        return null;
    }
}
