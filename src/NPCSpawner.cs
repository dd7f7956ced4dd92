using System.Collections.Generic;
using UnityEngine;

public class NPCSpawner : MonoBehaviour, ITriggerActivator {

    public CharacterData CharData { get; private set;}

    void OnDestroy()
    {
        UnregisterObject();
    }

    public void Init(CharacterData charData)
    {
        CharData = charData;

        if(CharData.ShowModelAtStart)
            TryActivateModel();
        else
            TryDeactivateModel();

        RegisterObject();
    }

    public void RegisterObject()
    {
        // With two or more effects, each later effect's requirements are replaced by fresh copies
        // of the first effect's. For example, if there are three effects and the first has two
        // requirements, effects 1 and 2 each end up with two new copies.
        if(CharData.TriggerEffects.Count>1)
        {
            int cnt = CharData.TriggerEffects[0].ActivationRequirements.Count;
            for(int i = 1; i < CharData.TriggerEffects.Count;i++)
            {
                CharData.TriggerEffects[i].ActivationRequirements = new List<TodoRequirement>();
                for(int j = 0; j<cnt; j++)
                    CharData.TriggerEffects[i].ActivationRequirements.Add(new TodoRequirement(CharData.TriggerEffects[0].ActivationRequirements[j]));
            }
        }

        for(int i = 0; i<CharData.TriggerEffects.Count; i++)
            CharData.TriggerEffects[i].TryToRegisterToTaskManager(this, StaticTagFinder.TodoManager);
    }

    public void UnregisterObject()
    {
        for (int i = 0; i < CharData.TriggerEffects.Count; i++)
            CharData.TriggerEffects[i].TryToUnregisterFromTaskManager(this, StaticTagFinder.TodoManager);
    }

    /// <summary>
    /// The index is ignored and only the effect type matters; types other than Activate and
    /// Deactivate do nothing.
    /// </summary>
    public void Activate(TriggerEffectType triggerEffect, int index)
    {
        OnNodeActivated(triggerEffect);
    }

    void OnNodeActivated(TriggerEffectType effectType)
    {
        switch (effectType)
        {
            case TriggerEffectType.Activate:
                {
                    TryActivateModel();
                }
                break;
            case TriggerEffectType.Deactivate:
                {
                    TryDeactivateModel();
                }
                break;
        }
    }

    void TryActivateModel()
    {
        Debug.Log("[TRIGGER SYSTEM] Activating NPC with ID: " + CharData.Id);
        CharData.ShowModelAtStart = true;
        gameObject.SetActive(true);
    }

    void TryDeactivateModel()
    {
        Debug.Log("[TRIGGER SYSTEM] Deactivating NPC with ID: " + CharData.Id);
        CharData.ShowModelAtStart = false;
        gameObject.SetActive(false);
    }

    public void SaveCharacter(ISaveGameRow row)
    {
        row.SetData(CharData);
    }

}
