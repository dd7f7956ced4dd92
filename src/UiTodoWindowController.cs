/*
 * Keeps one to-do row per non-child task, keyed by task Id. RefreshTasks creates, re-initialises
 * or fades out rows from the current task list, then shows or hides each row by game mode. A
 * separate back-to-castle row is driven by scavenge and game-mode events after
 * SetToShowBackToCastleTask subscribes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UiTodoWindowController : UiBaseObject
{
    public Transform TasksHolder;
    public UiTodoElement UiTodoElementPrefab;
    UiTodoElement _uiBackToCastleElement;

    Dictionary<int, UiTodoElement> _uiTasks = new Dictionary<int, UiTodoElement>();

    /// <summary>
    /// A fixed task with Id -2 that never enters _uiTasks; it only feeds _uiBackToCastleElement.
    /// </summary>
    TodoElement _backToCastleTask = new TodoElement { Id = -2, Message = "TooltipReturnToCastle" };
    BooleanAction _backToCastleModeAction;

    void Start()
    {
        Type = UiSelectableType;
        SubscribeToDisabler();
    }

    /// <summary>
    /// Undoes the subscriptions made in SetToShowBackToCastleTask, skipping the scavenge event when
    /// ScavengeManager is null.
    /// </summary>
    private void OnDestroy()
    {
        if (StaticTagFinder.ScavengeManager != null)
        {
            StaticTagFinder.ScavengeManager.OnScavengeMorningHourPassed -= RefreshBackToCastleElement;
        }
        StaticTagFinder.GameModeManager.UnRegisterGameModeChangedAction(GameMode.Castle, _backToCastleModeAction);
        UnubsribeFromDisabler();
    }

    public void SetToShowBackToCastleTask()
    {
        StaticTagFinder.ScavengeManager.OnScavengeMorningHourPassed += RefreshBackToCastleElement;
        _backToCastleModeAction = StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Castle, true, RefreshBackToCastleElement);
        RefreshBackToCastleElement();
    }

    /// <summary>
    /// The extra row exists only after the morning hour in SCAVENGE mode. It is created once and
    /// placed last, and destroyed in any other state.
    /// </summary>
    void RefreshBackToCastleElement()
    {
        if(StaticTagFinder.ScavengeManager.ScavengeMorningHourPassed && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            // A new element is created only when none is held yet.
            if(_uiBackToCastleElement != null) return;
            _uiBackToCastleElement = Instantiate(UiTodoElementPrefab, TasksHolder);
            _uiBackToCastleElement.transform.SetAsLastSibling();
            _uiBackToCastleElement.Init(_backToCastleTask);
            return;
        }
        if(_uiBackToCastleElement != null)
        {
            Destroy(_uiBackToCastleElement.gameObject);
            _uiBackToCastleElement = null;
        }
    }

    public UiTodoElement TryGetUiTaskWithId(int id)
    {
        if (_uiTasks.ContainsKey(id))
        {
            return _uiTasks[id];
        }

        return null;
    }

    public void RefreshTasks(List<TodoElement> tasks)
    {
        // Child tasks are dropped here because their parent's row displays them.
        List<TodoElement> parentTasks = new List<TodoElement>(tasks);
        parentTasks.RemoveAll(x => x.IsChild);

        List<int> keysToRemove = new List<int>();

        // Keys are collected and removed after the loop because a Dictionary cannot change while
        // enumerated; their rows fade and destroy themselves.
        foreach (var uiTask in _uiTasks)
        {
            bool foundKey = parentTasks.Find(x => x.Id == uiTask.Key) != null;
            if (!foundKey)
            {
                uiTask.Value.StartFadeAnimation(true);
                keysToRemove.Add(uiTask.Key);
            }
        }
        for (int i = 0; i < keysToRemove.Count; i++)
        {
            _uiTasks.Remove(keysToRemove[i]);
        }

        for (int i = 0; i < parentTasks.Count; i++)
        {
            TodoElement task = parentTasks[i];
            if (_uiTasks.ContainsKey(task.Id))
            {
                // The row count is passed as the sibling index, e.g. 3 with three rows tracked;
                // UiTodoElement applies it only when a blank row becomes visible.
                _uiTasks[task.Id].Init(task, _uiTasks.Count);
            }
            else
            {
                UiTodoElement newUi = Instantiate(UiTodoElementPrefab, TasksHolder);
                _uiTasks.Add(task.Id, newUi);
                newUi.Init(task, _uiTasks.Count);
            }
        }

        SetTaskVisibilityBasedOnGameMode(parentTasks);
    }

    private void SetTaskVisibilityBasedOnGameMode(List<TodoElement> tasks)
    {
        for (int i = 0; i < tasks.Count; i++)
        {
            TodoElement task = tasks[i];
            if (_uiTasks.ContainsKey(task.Id))
            {
                GameMode gameMode = StaticTagFinder.GameModeManager.ActualMode;
                // A row is visible for a day task in CASTLE mode or a night task in SCAVENGE mode;
                // every other combination hides it.
                bool visibleDuringTheDay = task.ActiveDuringDay && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE);
                bool visibleDuringTheNight = task.ActiveDuringNight && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE);

                if (visibleDuringTheDay || visibleDuringTheNight)
                {
                    _uiTasks[task.Id].ChangeGameModeVisibility(true);
                }
                else
                {
                    _uiTasks[task.Id].ChangeGameModeVisibility(false);
                }
            }
        }
    }
}
