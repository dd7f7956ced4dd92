using System;
using System.Collections.Generic;

[Serializable]
public class RequirableElement
{
    public int Id;
    public List<TodoRequirement> ActivationRequirements = new List<TodoRequirement>();

    public RequirableElement()
    {
    }

    public RequirableElement(RequirableElementSaveGameRow row)
    {
        RestoreValues(row);
    }

    /// <summary>
    /// Replaces the list instead of appending, so calling this again on the same object never
    /// duplicates requirements.
    /// </summary>
    public void RestoreValues(RequirableElementSaveGameRow row)
    {
        Id = row.Id;
        ActivationRequirements = new List<TodoRequirement>();
        foreach (TodoRequirementSaveGameRow req in row.ActivationRequirements)
        {
            ActivationRequirements.Add(new TodoRequirement(req));
        }
    }
}
