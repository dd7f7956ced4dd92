using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TriggerElement : RequirableElement
{
    public TriggerEffectType TriggerEfectType;
    public int Index;
    /// <summary>
    /// The default "-1" keeps TryToRegisterToTaskManager from registering the element.
    /// </summary>
    public string SpecialExpression = "-1";

    public TriggerElement()
    {

    }

    public TriggerElement(TriggerElement modelData)
    {
        this.Id = modelData.Id;
        this.TriggerEfectType = modelData.TriggerEfectType;
        this.Index = modelData.Index;
        this.SpecialExpression = modelData.SpecialExpression;
        this.ActivationRequirements = new List<TodoRequirement>();
        for (int i = 0; i < modelData.ActivationRequirements.Count; i++)
        {
            this.ActivationRequirements.Add(new TodoRequirement(modelData.ActivationRequirements[i]));
        }
    }

    public TriggerElement(TriggerElementSaveGameRow row)
    {
        this.RestoreValues(row.RequirableElement);
        this.TriggerEfectType = row.TriggerEfectType;
        this.Index = row.Index;
        this.SpecialExpression = row.SpecialExpression;
    }

    public void TryToRegisterToTaskManager(ITriggerActivator obj, TodoManager taskManager)
    {
        if (taskManager != null && !this.SpecialExpression.Equals("-1"))
        {
            taskManager.RegisterTriggerElement(obj, this);
        }
    }

    /// <summary>
    /// Unlike registration, this ignores SpecialExpression and unregisters whenever a manager is
    /// given.
    /// </summary>
    public void TryToUnregisterFromTaskManager(ITriggerActivator obj, TodoManager taskManager)
    {
        if (taskManager != null)
        {
            taskManager.UnregisterTriggerElement(this);
        }
    }

    public bool HasRequirementOfType(TodoRequirementType type)
    {
        return ActivationRequirements.Exists(x => x.TodoRequirementType == type);
    }

    /// <summary>
    /// requirements receives every activation requirement in order, not only matching ones; the
    /// return value says whether any has the given type.
    /// </summary>
    public bool HasRequirementOfType(TodoRequirementType type, out List<TodoRequirement> requirements)
    {
        requirements = new List<TodoRequirement>();
        bool result = false;
        for (int i = 0; i < ActivationRequirements.Count; i++)
        {
            requirements.Add(ActivationRequirements[i]);

            if (ActivationRequirements[i].TodoRequirementType == type)
            {
                result = true;
            }
        }

        return result;
    }
}
