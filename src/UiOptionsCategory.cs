/*
 * Base for option categories: Init and UpdateValues run the subclass hook with _hardValueSet true,
 * so change callbacks triggered while values are set from code can be told apart from user edits.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UiOptionsCategory : MonoBehaviour
{
    protected UiOptions _options;
    protected bool _hardValueSet;

    public void Init(UiOptions options, GameSettings gameSettings)
    {
        _options = options;
        _hardValueSet = true;
        SetupCore(gameSettings);
        _hardValueSet = false;
    }

    public void UpdateValues(GameSettings gameSettings)
    {
        Debug.LogError("INFORMATIONAL LOG Trying to update values via UiWindowDecision.Init");
        _hardValueSet = true;
        UpdateCore(gameSettings);
        _hardValueSet = false;
    }

    protected abstract void SetupCore(GameSettings gameSettings);
    protected abstract void UpdateCore(GameSettings gameSettings);
}
