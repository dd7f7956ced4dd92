using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TodoSystemData
{
  public List<TodoElement> ToDoElements = new List<TodoElement>();
  public bool ShowBackToCastleTask;
  public int DayToShowBastionTasks;
  public BastionTaskData FortifactionsTaskData;
  public BastionTaskData ArmamentTaskData;
  public BastionTaskData FoodTaskData;
  public BastionTaskData WaterTaskData;

  /// <summary>
  /// The four bastion task fields stay null here; only the copy constructor fills them.
  /// </summary>
  public TodoSystemData()
  {
  }

  public TodoSystemData(TodoSystemData modelData)
  {
    ShowBackToCastleTask = modelData.ShowBackToCastleTask;
    DayToShowBastionTasks = modelData.DayToShowBastionTasks;
    for (int i = 0; i < modelData.ToDoElements.Count; i++)
    {
      ToDoElements.Add(new TodoElement(modelData.ToDoElements[i]));
    }
    
    // Runs after the elements are copied, so even a source with null task data gives a copy with
    // all four fields set.
    InitDataBastionDataIfNeeded(modelData);
  }

  /// <summary>
  /// Each field is handled on its own: a source with only FoodTaskData null gets a default for food
  /// and copies of the other three.
  /// </summary>
  private void InitDataBastionDataIfNeeded(TodoSystemData modelData)
  {
    if (modelData.FortifactionsTaskData == null)
    {
      FortifactionsTaskData = new BastionTaskData {UseInGame = true, ActivateTaskThreshold = 20, DeactivateTaskThreshold = 30};
    }
    else
    {
      FortifactionsTaskData = new BastionTaskData(modelData.FortifactionsTaskData);
    }

    if (modelData.ArmamentTaskData == null)
    {
      ArmamentTaskData = new BastionTaskData {UseInGame = true, ActivateTaskThreshold = 20, DeactivateTaskThreshold = 30};
    }
    else
    {
      ArmamentTaskData = new BastionTaskData(modelData.ArmamentTaskData);
    }
    
    if (modelData.FoodTaskData == null)
    {
      FoodTaskData = new BastionTaskData {UseInGame = true, ActivateTaskThreshold = 20, DeactivateTaskThreshold = 30};
    }
    else
    {
      FoodTaskData = new BastionTaskData(modelData.FoodTaskData);
    }
    
    if (modelData.WaterTaskData == null)
    {
      WaterTaskData = new BastionTaskData {UseInGame = true, ActivateTaskThreshold = 20, DeactivateTaskThreshold = 30};
    }
    else
    {
      WaterTaskData = new BastionTaskData(modelData.WaterTaskData);
    }
  }
}
