/*
 * Extends a requirable element into a task with display flags, a message, fade time, activation
 * and deactivation expressions, deactivation requirements and child task ids. Editor attributes
 * describe how fields appear in an editor, and XmlIgnore fields hold runtime state that
 * XmlSerializer skips. Copy and save-row constructors rebuild every list so a new task never
 * shares a list with its source. Only OneTimeTaskCompleted among the ignored fields is restored
 * from a save row; the others keep their initial values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class TodoElement : RequirableElement
{
    [SiegeEditorGroup("TodoElementToggle")]
    [SiegeEditorCustomTextTooltip("Divide parent for subtasks", false)]
    public bool ParentTask;
    [SiegeEditorGroup("TodoElementToggle")]
    [SiegeEditorCustomTextTooltip("Start task with start of the game", false)]
    public bool ActivateAtStart;
    [SiegeEditorGroup("TodoElementToggle")]
    [SiegeEditorTagNameField("Day task")]
    [SiegeEditorCustomTextTooltip("Display task during managing the castle", false)]
    public bool ActiveDuringDay = true;
    [SiegeEditorGroup("TodoElementToggle")]
    [SiegeEditorTagNameField("Night task")]
    [SiegeEditorCustomTextTooltip("Display task during scavenge", false)]
    public bool ActiveDuringNight = true;
    [SiegeEditorGroup("TodoElementToggle")]
    [SiegeEditorCustomTextTooltip("Display task only once", false)]
    public bool OneTimeTask;
    [SiegeEditorGroup("TodoElementToggle")]
    [SiegeEditorCustomTextTooltip("Finish task when day or night ends", false)]
    public bool AlwaysEndAfterCurrentPhase;
    [SiegeEditorTagNameField("Task description")]
    [SiegeEditorCustomWidth(461f)]
    [SiegeEditorCustomHeight(107.5f)]
    public string Message;
    [SiegeEditorCustomTextTooltip("Visual time of fading in and out", false)]
    public float TimeDelay = 0.1f;
    public string DeactivationSpecialExpression;
    public string ActivationSpecialExpression;
    public List<TodoRequirement> DeactivationRequirements = new List<TodoRequirement>();
    /// <summary>
    /// This field and the next four are skipped by XmlSerializer, so XML data never sets them.
    /// </summary>
    [XmlIgnore]
    public bool IsChild;
    [XmlIgnore]
    public bool OneTimeTaskCompleted;
    /// <summary>
    /// -1 is the starting value and no constructor here changes it.
    /// </summary>
    [XmlIgnore]
    public int ParentId = -1;
    [XmlIgnore]
    public bool HasItemDescription;
    [XmlIgnore]
    public bool ReduceMaxAmountByCommonInventoryItemsAmount;
    public List<int> ChildTasks = new List<int>();

    public TodoElement()
    {
    }

    /// <summary>
    /// Copies the editable fields only; IsChild, OneTimeTaskCompleted, HasItemDescription and
    /// ReduceMaxAmountByCommonInventoryItemsAmount stay false and ParentId stays -1 on the copy.
    /// </summary>
    public TodoElement(TodoElement modelData)
    {
        Id = modelData.Id;
        ParentTask = modelData.ParentTask;
        ActivateAtStart = modelData.ActivateAtStart;
        ActiveDuringDay = modelData.ActiveDuringDay;
        ActiveDuringNight = modelData.ActiveDuringNight;
        OneTimeTask = modelData.OneTimeTask;
        AlwaysEndAfterCurrentPhase = modelData.AlwaysEndAfterCurrentPhase;
        Message = modelData.Message;
        TimeDelay = modelData.TimeDelay;
        DeactivationSpecialExpression = modelData.DeactivationSpecialExpression;
        ActivationSpecialExpression = modelData.ActivationSpecialExpression;
        ActivationRequirements = new List<TodoRequirement>();
        for (int i = 0; i < modelData.ActivationRequirements.Count; i++)
        {
            ActivationRequirements.Add(new TodoRequirement(modelData.ActivationRequirements[i]));
        }
        DeactivationRequirements = new List<TodoRequirement>();
        for (int i = 0; i < modelData.DeactivationRequirements.Count; i++)
        {
            DeactivationRequirements.Add(new TodoRequirement(modelData.DeactivationRequirements[i]));
        }
        // A new list of the same ints, so adding or removing a child id on one task leaves the
        // other's list untouched.
        ChildTasks = new List<int>(modelData.ChildTasks);
    }

    public TodoElement(TodoElementSaveGameRow row)
    {
        // Sets Id and ActivationRequirements from the nested base row before the task-specific
        // fields.
        RestoreValues(row.RequirableElement);
        ParentTask = row.ParentTask;
        ActivateAtStart = row.ActivateAtStart;
        ActiveDuringDay = row.ActiveDuringDay;
        ActiveDuringNight = row.ActiveDuringNight;
        OneTimeTask = row.OneTimeTask;
        AlwaysEndAfterCurrentPhase = row.AlwaysEndAfterCurrentPhase;
        Message = row.Message;
        TimeDelay = row.TimeDelay;
        DeactivationSpecialExpression = row.DeactivationSpecialExpression;
        ActivationSpecialExpression = row.ActivationSpecialExpression;
        DeactivationRequirements = new List<TodoRequirement>();
        foreach (TodoRequirementSaveGameRow req in row.DeactivationRequirements)
        {
            DeactivationRequirements.Add(new TodoRequirement(req));
        }
        // The null check makes a row without child ids produce an empty list instead of failing.
        ChildTasks = new List<int>();
        for (int i = 0; row.ChildTasks != null && i < row.ChildTasks.Count; i++)
        {
            ChildTasks.Add(row.ChildTasks[i]);
        }
        // The only XmlIgnore field a save row restores, so a finished one-time task stays finished
        // after loading.
        OneTimeTaskCompleted = row.OneTimeTaskCompleted;
    }
}
