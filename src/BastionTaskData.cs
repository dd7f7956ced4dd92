/*
 * Stores a task's in-game flag, activation and deactivation thresholds and a message tag, and
 * copies all four from a model instance.
 */
using System;

[Serializable]
public class BastionTaskData
{
    public bool UseInGame;
    public float ActivateTaskThreshold;
    public float DeactivateTaskThreshold;
    public string MessageTag;

    public BastionTaskData()
    {
    }

    public BastionTaskData(BastionTaskData modelData)
    {
        UseInGame = modelData.UseInGame;
        ActivateTaskThreshold = modelData.ActivateTaskThreshold;
        DeactivateTaskThreshold = modelData.DeactivateTaskThreshold;
        MessageTag = modelData.MessageTag;
    }
}
