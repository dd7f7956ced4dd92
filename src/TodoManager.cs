/*
 * Keeps a data-driven task list and a set of triggers, and decides when each task becomes active
 * or completed as game state changes. Game systems call the public notification methods for
 * inventories, buildings, piles, text-event nodes, characters, animals, days, the bastion,
 * trebuchet piles and fire. Most of them first re-evaluate registered triggers of the matching
 * requirement type, then collect every task with such a requirement in its current phase and pass
 * it to TryActivateOrDeactivateTask, which combines per-requirement booleans through an RPN
 * expression. The state these checks read (active and completed tasks, collected piles, built
 * buildings, activated nodes) is written by the same notifications and is saved and restored
 * through one save-game row. Init or LoadTodoManager must run first, and several notifications
 * return early until IsInitialized is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TodoManager : MonoBehaviour
{
    /// <summary>
    /// Receives the active task list on every RefreshTasksList, and is asked for a parent task's
    /// active children in GetActiveTasksWithChilds.
    /// </summary>
    public UiTodoWindowController UiWindow;

    /// <summary>
    /// List of all tasks 
    /// </summary>
    public List<TodoElement> AllTasks
    {
        get
        {
            // Returns the field itself, not a copy, so callers that change the list change the
            // manager's state; it stays null until Init or LoadTodoManager assigns it.
            return _alltasks;
        }
    }

    /// <summary>
    /// List of active tasks to make 
    /// </summary>
    public List<TodoElement> ActiveTasks
    {
        get
        {
            return _activeTasks;
        }
    }

    /// <summary>
    /// List of completed tasks
    /// </summary>
    public List<int> CompletedTasks
    {
        get
        {
            return _completedTasks;
        }
    }

    /// <summary>
    /// List of ID of colleted piles
    /// </summary>
    public List<int> CollectedPilesID
    {
        get
        {
            return _collectedPileIds;
        }
    }

    /// <summary>
    /// Ids of items that OnEqChanged has seen at least once; first-time equip requirements read
    /// this list, and the list is saved with the other state.
    /// </summary>
    public List<int> FirstTimeEquippedItems
    {
        get
        {
            return _firstTimeEquippedItems;
        }
    }

    /// <summary>
    /// Buildings reported before initialization. ActivateAllBuildingBuiltTasks moves them into
    /// BuildingsBuilt and empties this list, which lets TryAddBuildingBuilt record buildings
    /// directly from then on.
    /// </summary>
    public List<int> CachedBuildingsBuilt
    {
        get
        {
            return _cachedBuildingsBuilt;
        }
    }

    /// <summary>
    /// Buildings counted as built. CheckBuildingBuildRequirement tests membership here, and
    /// GetBuildingsBuiltData lists their names.
    /// </summary>
    public List<int> BuildingsBuilt
    {
        get
        {
            return _buildingsBuilt;
        }
    }

    /// <summary>
    /// Root node id mapped to the node ids activated under it; a root with an empty list counts as
    /// activated on its own.
    /// </summary>
    public Dictionary<int, List<int>> ActivatedNodes
    {
        get
        {
            return _activatedNodes;
        }
    }

    /// <summary>
    /// Task id mapped to the task's message as first read, used as the template when character
    /// status checks put a character name in place of '#'.
    /// </summary>
    public Dictionary<int, string> CachedMessages
    {
        get
        {
            return _cachedMessages;
        }
    }

    /// <summary>
    /// Set by Init and LoadingInit. SetPileCollected, OnBuildingHealthChanged,
    /// OnAnimalFeedLevelChanged and TryActivateBastionStatusTasks do nothing while it is false, and
    /// TryAddBuildingBuilt caches buildings instead of recording them.
    /// </summary>
    public bool IsInitialized { get; private set; }


    /// <summary>
    /// Kept for its BuildingsData list, which the built and damage passes walk so that every known
    /// building is checked once at start.
    /// </summary>
    private ModData _modData;

    /// <summary>
    /// Built from the mod data; provides the task list for a new game and the flag that shows the
    /// back-to-castle task.
    /// </summary>
    private TodoSystemData _todoSystemData;

    /// <summary>
    /// List of all tasks
    /// </summary>
    private List<TodoElement> _alltasks;

    /// <summary>
    /// List of active tasks to make 
    /// </summary>
    private List<TodoElement> _activeTasks = new List<TodoElement>();

    /// <summary>
    /// List of completed tasks
    /// </summary>
    private List<int> _completedTasks = new List<int>();

    /// <summary>
    /// List of ID of colleted piles
    /// </summary>
    private List<int> _collectedPileIds = new List<int>();

    private List<int> _firstTimeEquippedItems = new List<int>();

    /// <summary>
    /// List of ID of buildings built
    /// </summary>
    private List<int> _cachedBuildingsBuilt = new List<int>();

    /// <summary>
    /// Filled from the cache and by TryAddBuildingBuilt after initialization; each id is stored
    /// once.
    /// </summary>
    private List<int> _buildingsBuilt = new List<int>();

    /// <summary>
    /// Dict of ID and nodes activated
    /// </summary>
    private Dictionary<int, List<int>> _activatedNodes = new Dictionary<int, List<int>>();

    /// <summary>
    /// Running delay coroutines keyed by task id, so a repeated delayed activation stops the old
    /// wait and starts over instead of running two timers.
    /// </summary>
    private Dictionary<int, Coroutine> _delayedTaskCoroutines = new Dictionary<int, Coroutine>();
    
    private Dictionary<int, string> _cachedMessages = new Dictionary<int, string>();

    /// <summary>
    /// Animals added through RegisterAnimal; CheckAnimalStatusRequirement searches this list for
    /// animals whose data id matches a status entry.
    /// </summary>
    private List<AnimalAgentManager> _allAnimals = new List<AnimalAgentManager>();

    /// <summary>
    /// Each trigger element mapped to the object that performs its effect. Keyed by the element, so
    /// registering the same element twice keeps the first activator.
    /// </summary>
    private Dictionary<TriggerElement, ITriggerActivator> _triggerElements = new Dictionary<TriggerElement, ITriggerActivator>();

    /// <summary>
    /// Guards RegisterOnEndPhaseActions and UnregisterOnEndPhaseActions so the NightChoices action
    /// is added and removed once; the field below keeps the handle needed to remove it.
    /// </summary>
    private bool _endPhaseActionsRegistered;
    private BooleanAction _endCastlePhaseAction;

    /// <summary>
    /// Stops InitBastionBox from adding its handler more than once.
    /// </summary>
    private bool _bastionBoxSubscribed;

    /// <summary>
    /// Removes the handlers added by Init, LoadingInit and InitBastionBox. Each lookup is
    /// null-checked so teardown still finishes when one of those managers is absent.
    /// </summary>
    private void OnDestroy()
    {
        if (StaticTagFinder.GameModeManager != null)
        {
            StaticTagFinder.GameModeManager.OnGameModeChanged -= OnGameModeChanged;
        }
        if (StaticTagFinder.CommonInventory != null)
        {
            StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged -= OnInventoryStateChanged;
        }
        if (StaticTagFinder.InteractiveObjectManager != null && StaticTagFinder.InteractiveObjectManager.BastionBox != null)
        {
            StaticTagFinder.InteractiveObjectManager.BastionBox.Inventory.OnInventoryStateChanged -= OnInventoryStateChanged;
        }
        UnregisterOnEndPhaseActions();
    }

    /// <summary>
    /// Initialization of objects and delegates
    /// </summary>
    /// <param name="modData"></param>
    public void Init(ModData modData)
    {
        // New-game path: the task list comes straight from the mod data, whereas for a loaded game
        // LoadTodoManager rebuilds it from the save before calling LoadingInit.
        _modData = modData;
        _todoSystemData = new TodoSystemData(modData.TodoSystemData);
        _alltasks = _todoSystemData.ToDoElements;
        // Messages have to be cached before any check runs, because character status checks
        // rewrite Message from this cache by indexing it with the task id, which throws for an id
        // that is not in it.
        CacheMessages();
        // Set before the passes below; TryActivateBastionStatusTasks at the end does nothing
        // unless this flag is already true.
        IsInitialized = true;
        if (_todoSystemData.ShowBackToCastleTask)
        {
            UiWindow.SetToShowBackToCastleTask();
        }

        // Game mode changes refresh the UI list, common inventory changes re-check ItemOwned
        // tasks, and TryActivateDayTasks is added to the core loop's new-day actions at VeryHigh
        // priority.
        StaticTagFinder.GameModeManager.OnGameModeChanged += OnGameModeChanged;
        StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged += OnInventoryStateChanged;
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.VeryHigh, TryActivateDayTasks);

        SetChildParentRelationsAndItemDescriptionFlag(_alltasks); // need to call before any trigger to true tasks
        // Each pass evaluates one requirement family against the current world, so tasks that
        // already qualify are activated or completed now. Completing a task here cascades through
        // the TasksCompleted and TasksActive checks, so later passes see the results of earlier
        // ones.
        TryActivateDayTasks();
        ActivateAllBuildingBuiltTasks();
        ActivateAllBuildingDamageTasks();
        TryActivateLayerTasksTasks();
        TryActivateStartTasks();
        TryActivateCharacterMaxCapReachedTasks();
        TryActivateCharacterInPlayerRoosterTasks();
        // Replays nodes that the intro already activated, so text-event tasks and triggers see
        // them.
        ActivateNodesFromIntro();
        // Both inventories are evaluated once directly, without waiting for their first change
        // event.
        OnInventoryStateChanged(StaticTagFinder.CommonInventory.Inventory);
        OnInventoryStateChanged(StaticTagFinder.InteractiveObjectManager.BastionBox.Inventory);
        // Hooks RemoveEndPhaseTasks to the NightChoices game mode.
        RegisterOnEndPhaseActions();
        TryActivateBastionStatusTasks();
    }

    /// <summary>
    /// Initialization of objects and delegates
    /// /// </summary>
    /// <param name="modData"></param>
    public void LoadingInit(ModData modData)
    {
        // Loaded-game path. LoadTodoManager must fill _alltasks and the other collections before
        // this runs, because CacheMessages and every pass below read them. The start-task,
        // character-cap, roster, intro-node and bastion-status passes of Init are not repeated
        // here.
        _modData = modData;
        _todoSystemData = new TodoSystemData(modData.TodoSystemData);
        CacheMessages();
        IsInitialized = true;
        if (_todoSystemData.ShowBackToCastleTask)
        {
            UiWindow.SetToShowBackToCastleTask();
        }

        StaticTagFinder.GameModeManager.OnGameModeChanged += OnGameModeChanged;
        StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged += OnInventoryStateChanged;
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.VeryHigh, TryActivateDayTasks);

        TryActivateDayTasks();
        ActivateAllBuildingBuiltTasks();
        ActivateAllBuildingDamageTasks();
        TryActivateLayerTasksTasks();
        OnInventoryStateChanged(StaticTagFinder.CommonInventory.Inventory);
        OnInventoryStateChanged(StaticTagFinder.InteractiveObjectManager.BastionBox.Inventory);
        RegisterOnEndPhaseActions();
    }

    /// <summary>
    /// Subscribes the bastion box inventory's change event once; OnDestroy removes the handler.
    /// </summary>
    public void InitBastionBox()
    {
        if (!_bastionBoxSubscribed)
        {
            StaticTagFinder.InteractiveObjectManager.BastionBox.Inventory.OnInventoryStateChanged += OnInventoryStateChanged;
            _bastionBoxSubscribed = true;
        }
    }

    public void LoadTodoManager(ISaveGameTable todoManagersTable)
    {
        // New game: initializes from the current mod data and adds a fresh save row whose save
        // requests copy this manager's state into it.
        if (!StaticTagFinder.SaveGameSystem.IsItLoadedGame)
        {
            Init(StaticTagFinder.LoadingManager.CurrentModData);

            TodoManagerSaveGameRow newSaveRow = new TodoManagerSaveGameRow(this);
            newSaveRow.OnSaveRequested += SaveRequested;
            StaticTagFinder.SaveGameSystem.AddRow(SaveObjectType.TodoManager, newSaveRow);
        }
        else
        {
            // A loaded game must hold exactly one row. With zero or with two or more rows an error
            // is logged and the manager stays uninitialized.
            if (todoManagersTable.Rows.Count == 0)
            {
                Debug.LogError("TodoManagerSaveGameTable is empty! Nothing to load!");
                return;
            }

            if (todoManagersTable.Rows.Count > 1)
            {
                Debug.LogError("TodoManagerSaveGameTable contains >= 2 rows! Which one need to load? Cancelling . . .");
                return;
            }

            TodoManagerSaveGameRow todoManagerRow = (TodoManagerSaveGameRow)todoManagersTable.Rows[0];

            _alltasks = new List<TodoElement>();
            foreach (var element in todoManagerRow.AllTasks)
            {
                _alltasks.Add(new TodoElement(element));
            }
            SetChildParentRelationsAndItemDescriptionFlag(_alltasks);

            _activeTasks = new List<TodoElement>();
            foreach (var activeTaskId in todoManagerRow.ActiveTasks)
            {
                // An active id that has no matching task is logged and dropped.
                var task = _alltasks.Find(x => x.Id == activeTaskId);
                if (task != null)
                {
                    _activeTasks.Add(task);
                }
                else
                {
                    Debug.LogError("TodoManager SaveGameRow. Error loading _activeTasks list from save. Probable, savefile is corrupted");
                }
            }

            // The remaining collections are copied element by element into new lists, so the
            // manager does not hold the row's own lists.
            _completedTasks = new List<int>();
            foreach (var taskId in todoManagerRow.CompletedTasks)
            {
                _completedTasks.Add(taskId);
            }

            _collectedPileIds = new List<int>();
            foreach (var pileId in todoManagerRow.CollectedPilesID)
            {
                _collectedPileIds.Add(pileId);
            }

            _firstTimeEquippedItems = new List<int>();
            foreach (var id in todoManagerRow.FirstTimeEquippedItems)
            {
                _firstTimeEquippedItems.Add(id);
            }

            _cachedBuildingsBuilt = new List<int>();
            foreach (var buildingId in todoManagerRow.CachedBuildingsBuilt)
            {
                _cachedBuildingsBuilt.Add(buildingId);
            }

            _buildingsBuilt = new List<int>();
            foreach (var buildingId in todoManagerRow.BuildingsBuilt)
            {
                _buildingsBuilt.Add(buildingId);
            }

            // Each root's node list is copied as well, keeping the root-to-nodes mapping.
            _activatedNodes = new Dictionary<int, List<int>>();
            foreach (var activatedNode in todoManagerRow.ActivatedNodes)
            {
                List<int> nodes = new List<int>();
                foreach (var node in activatedNode.Value)
                {
                    nodes.Add(node);
                }
                _activatedNodes.Add(activatedNode.Key, nodes);
            }

            // Has to follow the restore above, since LoadingInit caches messages and evaluates
            // tasks from these collections. The existing row is then reused for later saves.
            LoadingInit(StaticTagFinder.LoadingManager.CurrentModData);
            todoManagerRow.OnSaveRequested += SaveRequested;
        }
    }

    /// <summary>
    /// Sets child-parent relations after loading "alltasks" list
    /// </summary>
    /// <param name="alltasks"></param>
    private void SetChildParentRelationsAndItemDescriptionFlag(List<TodoElement> alltasks)
    {
        // For each task, scans all tasks for a parent whose ChildTasks contains its id and marks
        // the task as that parent's child; if several parents list it, the last one in list order
        // is kept. The work grows with the square of the task count.
        for (int i = 0; i < alltasks.Count; i++)
        {
            var task = alltasks[i];

            for (int j = 0; j < alltasks.Count; j++)
            {
                var tempTask = alltasks[j];
                if (tempTask.ParentTask && tempTask.ChildTasks.Contains(task.Id))
                {
                    task.IsChild = true;
                    task.ParentId = tempTask.Id;
                }
            }

            // single items are filled in xml as, for example, 3;1
            // multiple items are 3;1,4;1,6;1 etc. 
            RequirementInventoryType reqInventoryType = RequirementInventoryType.CurrentInventory;
            List<ItemInfo> resources = null; 
            // The first deactivation requirement of type ItemOwned with Condition set marks the
            // task as showing an item description. If that requirement counts common inventory and
            // backpack together and IsCorpse is set, the task also reduces its maximum by
            // common-inventory amounts.
            for (int j = 0; j < task.DeactivationRequirements.Count; j++)
            {
                var requirement = task.DeactivationRequirements[j];
                if (requirement.TodoRequirementType == TodoRequirementType.ItemOwned &&
                    requirement.Condition)
                {
                    task.HasItemDescription = true;
                    resources = requirement.Resources;
                    reqInventoryType = requirement.RequirementInventoryType;
                    if (requirement.RequirementInventoryType == RequirementInventoryType.CommonInventoryAndBackpack &&
                        requirement.IsCorpse)
                    {
                        task.ReduceMaxAmountByCommonInventoryItemsAmount = true;
                    }
                    break;
                }

            }
        }
    }

    /// <summary>
    /// Returns true if a certain node from a certain tree is activated
    /// </summary>
    /// <param name="rootNodeId"></param>
    /// <param name="nodeId"></param>
    /// <returns></returns>
    public bool IsNodeActivated(int rootNodeId, int nodeId)
    {
        // False both for an unknown root and for a node not yet activated under a known root.
        List<int> nodes;
        if (_activatedNodes.TryGetValue(rootNodeId, out nodes))
        {
            return nodes.Contains(nodeId);
        }
        return false;
    }

    private void UnregisterOnEndPhaseActions()
    {
        if (_endPhaseActionsRegistered)
        {
            StaticTagFinder.GameModeManager.UnRegisterGameModeChangedAction(GameMode.NightChoices, _endCastlePhaseAction);
            _endPhaseActionsRegistered = false;
        }
    }

    private void RegisterOnEndPhaseActions()
    {
        if (!_endPhaseActionsRegistered)
        {
            // Registers RemoveEndPhaseTasks for the NightChoices mode and keeps the returned
            // handle, which UnregisterOnEndPhaseActions needs in order to remove it.
            _endCastlePhaseAction = StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.NightChoices, true, RemoveEndPhaseTasks);
            _endPhaseActionsRegistered = true;
        }
    }

    public void RemoveEndPhaseTasks()
    {
        Debug.Log("[Task list] Remove end of phase tasks if needed");

        // Matching tasks are gathered first because the second loop removes them from
        // _activeTasks; removing entries while walking that list by index would skip some.
        List<TodoElement> endPhaseTasks = new List<TodoElement>();

        for (int i = 0; i < _activeTasks.Count; i++)
        {
            TodoElement task = _activeTasks[i];
            if (task.AlwaysEndAfterCurrentPhase)
            {
                endPhaseTasks.Add(task);
            }
        }

        for (int i = 0; i < endPhaseTasks.Count; i++)
        {
            TodoElement task = endPhaseTasks[i];
            // Membership is checked again because cascades started by an earlier removal in this
            // loop can already have removed this task.
            if (_activeTasks.Contains(task))
            {
                _activeTasks.Remove(task);
                // The TasksCompleted cascade and analytics run only the first time the id is
                // recorded as completed. The battle simulator is notified and TasksActive
                // dependents are re-checked either way.
                if (!_completedTasks.Contains(task.Id))
                {
                    _completedTasks.Add(task.Id);
                    TryActivateOrDeactivateTaskOtherTasksCompleted(task);
                    AnalyticsManager.AddTaskCompletedAnalytics(task.Id);
                }
                StaticTagFinder.BastionManager.BattleSimulator.OnTaskDeactivated(task);
                TryActivateOrDeactivateTaskOtherTasksActive(task);

            }
        }

        RefreshTasksList();
    }

    /// <summary>
    /// One line per built building. A building unknown to the database yields an empty line.
    /// </summary>
    public string GetBuildingsBuiltData()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("Buildings built: ");
        for (int i = 0; i < _buildingsBuilt.Count; i++)
        {
            sb.AppendLine(GetBuildingName(_buildingsBuilt[i]));
        }
        return sb.ToString();
    }

    private string GetBuildingName(int id)
    {
        BuildingBaseData data = StaticTagFinder.IODatabase.GetBuildingData(id);
        if (data != null)
        {
            return data.Name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Attached to the row's OnSaveRequested in both load paths; the row pulls its data from this
    /// manager.
    /// </summary>
    public void SaveRequested(ISaveGameRow saveGameRow)
    {
        saveGameRow.SetData(this);
    }

    /// <summary>
    /// Keeps the first message stored for each id. The dictionary persists between calls, so a
    /// second initialization does not overwrite entries, and a duplicated task id keeps the first
    /// task's message.
    /// </summary>
    private void CacheMessages()
    {
        for (int i = 0; i < _alltasks.Count; i++)
        {
            int id = _alltasks[i].Id;
            string msg = _alltasks[i].Message;

            if (!_cachedMessages.ContainsKey(id))
            {
                _cachedMessages.Add(id, msg);
            }
        }
    }

    /// <summary>
    /// For every item now in the inventory, the first sighting of its id records it and runs
    /// item-equipped tasks with the first-time flag; later sightings run them without it. Then
    /// every id ever seen but no longer held is re-checked, so tasks can react to the item being
    /// removed.
    /// </summary>
    public void OnEqChanged(Inventory inventory)
    {
        for (int i = 0; i < inventory.Items.Count; i++)
        {
            Item item = inventory.Items[i];
            if (!_firstTimeEquippedItems.Contains(item.Id))
            {
                _firstTimeEquippedItems.Add(item.Id);
                TryActivateOrDeactivateEquippedItemsTasks(item.Id, true);
            }
            else
            {
                TryActivateOrDeactivateEquippedItemsTasks(item.Id, false);
            }
        }

        for (int i = 0; i < _firstTimeEquippedItems.Count; i++)
        {
            if (!inventory.HaveAnyItemOfId(_firstTimeEquippedItems[i]))
            {
                TryActivateOrDeactivateEquippedItemsTasks(_firstTimeEquippedItems[i], false);
            }
        }
    }

    /// <summary>
    /// Moves buildings cached before initialization into _buildingsBuilt, running the built-task
    /// check for each new one, then clears the cache. Finally every building in the mod data is
    /// checked once, so tasks that depend on buildings built earlier are evaluated at start.
    /// </summary>
    private void ActivateAllBuildingBuiltTasks()
    {
        for (int i = 0; i < _cachedBuildingsBuilt.Count; i++)
        {
            int id = _cachedBuildingsBuilt[i];
            if (!_buildingsBuilt.Contains(id))
            {
                _buildingsBuilt.Add(id);
                TryActivateDeactivateBuildingsBuiltTasks(id);
            }
        }
        _cachedBuildingsBuilt.Clear();

        for (int i = 0; i < _modData.BuildingsData.Count; i++)
        {
            TryActivateDeactivateBuildingsBuiltTasks(_modData.BuildingsData[i].Id);
        }
    }

    /// <summary>
    /// Runs the damage check for every building in the mod data, so damage-based tasks match the
    /// buildings' current health at start.
    /// </summary>
    private void ActivateAllBuildingDamageTasks()
    {
        for (int i = 0; i < _modData.BuildingsData.Count; i++)
        {
            TryActivateDeactivateBuildingsDamageTasks(_modData.BuildingsData[i].Id);
        }
    }

    /// <summary>
    /// Skipped when there is no intro controller; otherwise each root is activated before its
    /// nodes, the same order that ActivateRootNode and ActivateNode follow during play.
    /// </summary>
    private void ActivateNodesFromIntro()
    {
        if(StaticTagFinder.IntroController != null)
        {
            Dictionary<int, List<int>> allActivatedNodes = StaticTagFinder.IntroController.GetAllActivatedNodes();
            foreach (var item in allActivatedNodes)
            {
                ActivateRootNode(item.Key);
                for (int i = 0; i < item.Value.Count; i++)
                {
                    int node = item.Value[i];
                    ActivateNode(item.Key, node);
                }
            }
        }
    }

    /// <summary>
    /// Only the UI list is refreshed; no task is re-evaluated when the game mode changes.
    /// </summary>
    private void OnGameModeChanged(GameMode gameMode)
    {
        RefreshTasksList();
    }

    /// <summary>
    /// The pile id is stored once, but pile tasks are re-checked on every call, even for a pile
    /// that was already collected.
    /// </summary>
    public void SetPileCollected(int pileId)
    {
        if (!IsInitialized)
        {
            return;
        }

        if (!_collectedPileIds.Contains(pileId))
        {
            _collectedPileIds.Add(pileId);
        }
        
        TryActivateOrDeactivateTaskContainingPile(pileId);
    }

    public void OnBuildingHealthChanged(int buildingId)
    {
        if (IsInitialized)
        {
            Debug.Log("[TASK SYSTEM] Building health changed. Building ID: " + buildingId);
            TryActivateDeactivateBuildingsDamageTasks(buildingId);
        }
    }

    /// <summary>
    /// Duplicates are ignored, so one UnregisterAnimal call removes an animal however often it was
    /// registered.
    /// </summary>
    public void RegisterAnimal(AnimalAgentManager animalAI)
    {
        if (!_allAnimals.Contains(animalAI))
        {
            _allAnimals.Add(animalAI);
        }
    }

    public void UnregisterAnimal(AnimalAgentManager animalAI)
    {
        if (_allAnimals.Contains(animalAI))
        {
            _allAnimals.Remove(animalAI);
        }
    }

    /// <summary>
    /// Re-evaluates every task with an AnimalStatus requirement, whichever animal changed.
    /// </summary>
    public void OnAnimalFeedLevelChanged(AnimalAgentManager animal)
    {
        if (!IsInitialized)
        {
            return;
        }

        TryActivateOrDeactivateTaskContainingAnimalStatus();
    }

    /// <summary>
    /// Each task flagged ActivateAtStart goes through the normal path, so it still needs its
    /// activation requirements met (or none), and the UI is refreshed once at the end.
    /// </summary>
    public void TryActivateStartTasks()
    {
        for (int i = 0; i < _alltasks.Count; i++)
        {
            if (_alltasks[i].ActivateAtStart)
            {
                TryActivateOrDeactivateTask(_alltasks[i], false);
            }
        }
        RefreshTasksList();
    }

    public void OnEquipmentStateChanged(Inventory inventory)
    {
    }

    /// <summary>
    /// A new list of ids on each call, in the order the tasks were activated.
    /// </summary>
    public List<int> GetAllActiveTasksIds()
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < _activeTasks.Count; i++)
        {
            ids.Add(_activeTasks[i].Id);
        }
        return ids;
    }

    public void UnregisterScavengerBackpackChangedAction(Inventory backpack)
    {
        backpack.OnInventoryStateChanged -= OnInventoryStateChanged;
    }

    /// <summary>
    /// Lets a scavenger's backpack trigger the same ItemOwned re-check as the common inventory;
    /// pair it with UnregisterScavengerBackpackChangedAction.
    /// </summary>
    public void RegisterScavengerBackpackChangedAction(Inventory backpack)
    {
        backpack.OnInventoryStateChanged += OnInventoryStateChanged;
    }

    private void OnInventoryStateChanged(Inventory inventory)
    {
        TryActivateOrDeactivateTaskContainingItemOwned(inventory);
    }

    /// <summary>
    /// Tasks are chosen by the character alone, whichever statistic changed.
    /// </summary>
    public void OnCharacterStatisticsChanged(Character character, Statistic statistic)
    {
        TryActivateOrDeactivateCharacterStatusTasks(character);
    }

    /// <summary>
    /// Re-evaluates tasks with a BedOwned requirement in their current phase;
    /// CheckBedOwnedRequirement reads the dormitory bed count again when it runs.
    /// </summary>
    public void OnBedsCountChanged()
    {
        Debug.Log("[Task system] Beds count changed. Activating tasks and triggers. Beds: " + StaticTagFinder.InteractiveObjectManager.GetBedsInDormitoriesCount());
        TryActivateOrDeactivateBedOwned();
    }
    
    /// <summary>
    /// This function is checking if there are tasks that are containg ItemOwned requirement. If are, need to check if they met conditions
    /// </summary>
    /// <param name="inventory">Inventory that has been changed</param>
    public void TryActivateOrDeactivateTaskContainingItemOwned(Inventory inventory)
    {
        // A null inventory does nothing, not even the trigger pass. Otherwise tasks are not
        // filtered by which inventory changed: every task with an ItemOwned requirement is
        // re-evaluated, and each requirement reads the inventory its own type names.
        if(inventory == null)
        {
            return;
        }

        TryActivateTriggersWithRequirementType(TodoRequirementType.ItemOwned);

        // Same pattern as the other handlers: tasks are collected first, then each is evaluated
        // with refreshTaskList false, and the UI is refreshed once at the end only if some task
        // was evaluated. A task appears at most once whatever its number of matching requirements.
        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        //sprawdz wszystkie taski na liscie - czy mamy w nich wymagania na item
        //aktywne lub nieaktywne
        //jak tak to sprawdz czy ekwipunek sie zgadza z zalozonymi w taskach
        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if(HasRequirementsOfTypeForTask(task, TodoRequirementType.ItemOwned, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public void TryActivateOrDeactivateTaskOtherTasksActive(TodoElement taskToSkip)
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.TasksActive);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.TasksActive, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    // Selects tasks other than the one that changed whose TasksActive requirement
                    // names it, so only direct dependents are re-evaluated.
                    // TryActivateOrDeactivateTask calls this after every activation or
                    // deactivation.
                    if (!tasksToActivateOrDeactivate.Contains(task) && task != taskToSkip)
                    {
                        TodoRequirement requirement = requirements[j];
                        if (requirement.OtherTasks.Contains(taskToSkip.Id))
                        {
                            tasksToActivateOrDeactivate.Add(task);
                        }
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public void TryActivateOrDeactivateTaskOtherTasksCompleted(TodoElement taskToSkip)
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.TasksCompleted);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.TasksCompleted, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    // Unlike the TasksActive variant, every task with a TasksCompleted requirement
                    // is re-evaluated whether or not it names the completed task; only the task
                    // itself is left out, compared by id.
                    if (!tasksToActivateOrDeactivate.Contains(task) && taskToSkip.Id != task.Id)
                    {
                        tasksToActivateOrDeactivate.Add(task);
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    private void TryActivateOrDeactivateCharacterStatusTasks(Character character)
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.CharacterStatus);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.CharacterStatus, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        TodoRequirement requirement = requirements[j];
                        // A task is chosen when any of its status entries applies to any character
                        // or names this one; for example, entries only for character 3 are passed
                        // over when character 5 changes.
                        if (
                            requirement.CharacterStatuses.Exists(x => x.AnyCharacter == true)
                            ||
                            requirement.CharacterStatuses.Exists(x => x.CharacterId == character.Id))
                        {
                            tasksToActivateOrDeactivate.Add(task);
                        }
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    private void TryActivateOrDeactivateTaskContainingAnimalStatus()
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.AnimalStatus);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.AnimalStatus, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public bool CheckItemOwnedRequirement(Inventory inventory, RequirementInventoryType reqInventoryType, RelationshipOfOrder relOfOrder, List<ItemInfo> items, TodoElement task = null)
    {
        // Three inventory types are answered from elsewhere and never use the inventory argument:
        // items sent to the bastion today, items sent since this task was activated (false without
        // a task, as when a trigger is checked), and common inventory plus backpack together. Only
        // the remaining types need a non-null inventory.
        if(reqInventoryType == RequirementInventoryType.ItemsSentToBastionToday)
        {
            List<ItemInfo> itemsSent = StaticTagFinder.BastionManager.GetItemsSentTodayInfo();
            return BastionCalculator.CheckItemOwnedRequirement(relOfOrder, items, itemsSent);
        }
        else if (reqInventoryType == RequirementInventoryType.ItemsSentToBastionSinceTaskActivated)
        {
            if(task != null)
            {
                List<ItemInfo> itemsSent = StaticTagFinder.BastionManager.BattleSimulator.GetItemsSinceTaskActivated(task.Id);
                return BastionCalculator.CheckItemOwnedRequirement(relOfOrder, items, itemsSent);
            }
            return false;
        }
        else if (reqInventoryType == RequirementInventoryType.CommonInventoryAndBackpack)
        {
            return StaticTagFinder.InventoryManager.CheckItemOwnedRequirementInCommonInventoryAndBackpack(relOfOrder, items);
        }
        if(inventory == null)
        {
            Debug.Log("[TASK SYSTEM] Requirement item owned - inventory null");
            return false;
        }

        // LowerThan means the inventory does not hold every listed item. Any means every listed id
        // is present in some amount. HigherThanOrExactly and Exactly are delegated to the inventory.
        if (relOfOrder == RelationshipOfOrder.HigherThanOrExactly)
        {
            if (inventory.HaveEveryItemFromList(items))
            {
                return true;
            }
        }
        else if (relOfOrder == RelationshipOfOrder.Exactly)
        {
            if (inventory.HaveExactlyEveryItemFromList(items))
            {
                return true;
            }
        }
        else if (relOfOrder == RelationshipOfOrder.LowerThan)
        {
            if (!inventory.HaveEveryItemFromList(items))
            {
                return true;
            }
        }
        else if (relOfOrder == RelationshipOfOrder.Any)
        {
            // For example, with ids 3 and 4 listed and only item 3 held, ok ends false; the loop
            // does not stop at the first missing id.
            bool ok = true;
            for (int i = 0; i < items.Count; i++)
            {
                if (!inventory.HaveAnyItemOfId(items[i].Id))
                {
                    ok = false;
                }
            }

            if (ok)
            {
                return true;
            }
        }
        
        // An unhandled relation, or a check that fails, returns false.
        return false;
    }

    /// <summary>
    /// Method checking if building is already builded or has been builded. This condition must be checked after Castle loading for obvious reasons.
    /// </summary>
    /// <param name="buildingId">Building which progress has been changed</param>
    public void TryAddBuildingBuilt(int buildingId)
    {
        // Summary tracking runs on every call, before and after initialization.
        StaticTagFinder.GameSummaryManager.TryAddToBuildingBuilt(buildingId);
        StaticTagFinder.GameSummaryManager.TryAddUpgrade(buildingId);

        // Direct recording is allowed only after initialization and once the cache is empty;
        // otherwise the id waits in the cache until ActivateAllBuildingBuiltTasks runs. Repeated
        // calls for the same building are ignored in both lists.
        if (IsInitialized && _cachedBuildingsBuilt.Count == 0)
        {
            if (!_buildingsBuilt.Contains(buildingId))
            {
                _buildingsBuilt.Add(buildingId);
                TryActivateDeactivateBuildingsBuiltTasks(buildingId);
            }
        }
        else
        {
            if (!_cachedBuildingsBuilt.Contains(buildingId))
            {
                _cachedBuildingsBuilt.Add(buildingId);
            }
        }
    }

    public void TryActivateBuildingsUnderConstructionTasks(int buildingId)
    {
        // The whole check is queued as a post-loading action rather than run at once. When it runs
        // it selects tasks whose BuildingUnderConstruction requirement names this building, then
        // evaluates them as the other handlers do.
        StaticTagFinder.LoadingManager.AddPostLoadingAction(() =>
        {
            TryActivateTriggersWithRequirementType(TodoRequirementType.BuildingUnderConstruction);
            List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

            //sprawdz wszystkie taski na liscie - czy mamy w nich wymagania na budynki
            //aktywne lub nieaktywne
            //jak tak to sprawdz czy taski sie zgadzaja z zalozonymi w taskach i czy byly budowane teraz
            for (int i = 0; i < _alltasks.Count; i++)
            {
                TodoElement task = _alltasks[i];

                List<TodoRequirement> requirements;
                if (HasRequirementsOfTypeForTask(task, TodoRequirementType.BuildingUnderConstruction, out requirements))
                {
                    for (int j = 0; j < requirements.Count; j++)
                    {
                        if (requirements[j].BuildingId == buildingId)
                        {
                            if (!tasksToActivateOrDeactivate.Contains(task))
                            {
                                tasksToActivateOrDeactivate.Add(task);
                                break;
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
            {
                TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
            }
            if (tasksToActivateOrDeactivate.Count > 0)
            {
                RefreshTasksList();
            }
        });
    }

    public void TryActivateDeactivateBuildingsBuiltTasks(int buildingId)
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.BuildingBuilt);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        //sprawdz wszystkie taski na liscie - czy mamy w nich wymagania na budynki
        //aktywne lub nieaktywne
        //jak tak to sprawdz czy taski sie zgadzaja z zalozonymi w taskach i czy byly budowane teraz
        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.BuildingBuilt, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    // Only tasks whose requirement names this building are selected; whether the
                    // building counts as built is decided later from _buildingsBuilt.
                    if (requirements[j].BuildingId == buildingId)
                    {
                        if (!tasksToActivateOrDeactivate.Contains(task))
                        {
                            tasksToActivateOrDeactivate.Add(task);
                            break;
                        }
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public void TryActivateDeactivateBuildingsDamageTasks(int buildingId)
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.BuildingDamage);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.BuildingDamage, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (requirements[j].BuildingId == buildingId)
                    {
                        if (!tasksToActivateOrDeactivate.Contains(task))
                        {
                            // A task is added only when the building's data has a Repair
                            // component. With no data or without that component the task is
                            // skipped and the loop still breaks, so later requirements of that
                            // task for the same building are not looked at.
                            BuildingBaseData data = StaticTagFinder.IODatabase.GetBuildingData(buildingId);
                            if (data != null && data.HasComponent(BuildingType.Repair))
                            {
                                tasksToActivateOrDeactivate.Add(task);
                            }
                            break;
                        }
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    private void TryActivateOrDeactivateEquippedItemsTasks(int itemId, bool firstTimeEquipped = false)
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.ItemEquipped);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        //sprawdz wszystkie taski na liscie - czy mamy w nich wymagania na equipment items
        //aktywne lub nieaktywne
        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.ItemEquipped, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (requirements[j].ItemId == itemId)
                    {
                        if (!tasksToActivateOrDeactivate.Contains(task))
                        {
                            // First-time requirements are included only on a first-time call,
                            // other requirements for this item on every call; for example, a
                            // FirstTimeEquipped requirement on item 7 is passed over when
                            // OnEqChanged sees item 7 again.
                            if ((requirements[j].FirstTimeEquipped && firstTimeEquipped) || !requirements[j].FirstTimeEquipped)
                            {
                                tasksToActivateOrDeactivate.Add(task);
                                break;
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    /// <summary>
    /// This function is checking if there are tasks that are containg pile requirement. If are, need to check if they met conditions 
    /// </summary>
    /// <param name="pileId">Pile which has been moved or deactivated</param>
    private void TryActivateOrDeactivateTaskContainingPile(int pileId)
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.PileCollected);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        //sprawdz wszystkie taski na liscie - czy mamy w nich wymagania na pile
        //aktywne lub nieaktywne
        //jak tak to sprawdz czy taski sie zgadzaja z ilosciami zebranych piles
        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.PileCollected, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    // Only requirements naming this pile select a task; the collected state itself
                    // is read from _collectedPileIds when the task is evaluated.
                    if (requirements[j].PileId == pileId)
                    {
                        if (!tasksToActivateOrDeactivate.Contains(task))
                        {
                            tasksToActivateOrDeactivate.Add(task);
                            break;
                        }
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    

    public void ActivateRootNode(int id)
    {
        // A new root gets an empty node list, which CheckTextEventRequirement counts as the root
        // being activated. The value -1 is passed to the trigger and task checks to mean the root
        // itself.
        if (!_activatedNodes.ContainsKey(id))
        {
            _activatedNodes.Add(id, new List<int>());
        }

        TryActivateTextEventTriggers(id, -1);
        TryActivateOrDeactivateTaskContainingNode(id);
    }

    public void ActivateNode(int rootNodeid, int nodeId)
    {
        // The root entry is created if needed, so activating a node also counts as activating its
        // root; each node id is stored once.
        if(!_activatedNodes.ContainsKey(rootNodeid))
        {
            _activatedNodes.Add(rootNodeid, new List<int>());
        }
        List<int> nodes = _activatedNodes[rootNodeid];
        if(!nodes.Contains(nodeId))
        {
            nodes.Add(nodeId);
        }

        TryActivateTextEventTriggers(rootNodeid, nodeId);
        TryActivateOrDeactivateTaskContainingNode(rootNodeid, nodeId);
    }

    /// <summary>
    /// This function is checking if there are tasks that are containg text event requirement for the given node. If are, need to check if they met conditions 
    /// </summary>
    /// <param name="rootNodeId">Root node which has been activated</param>
    /// <param name="nodeId">Node which has been activated, -1 for the root node itself</param>
    private void TryActivateOrDeactivateTaskContainingNode(int rootNodeId, int nodeId = -1)
    {
        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        //sprawdz wszystkie taski na liscie - czy mamy w nich wymagania na node
        //aktywne lub nieaktywne
        //jak tak to sprawdz czy taski sie zgadzaja z ilosciami aktywnych nodow
        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.TextEvents, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    TodoRequirement requirement = requirements[j];
                    List<NodeObjectTriggerData> nodes = requirement.NodeTriggersData;
                    // A task qualifies when CanActivateNode accepts the current activated nodes
                    // and its trigger data contains this root and node pair. No typed trigger pass
                    // runs here, because ActivateRootNode and ActivateNode already ran
                    // TryActivateTextEventTriggers.
                    if (!tasksToActivateOrDeactivate.Contains(task) && requirement.CanActivateNode(_activatedNodes) && 
                        nodes.ContainsTrigger(rootNodeId, nodeId))
                    {
                        Debug.LogFormat("[TASK SYSTEM] activate task \"{0}\" from node {1} ", task.Message, nodeId);
                        tasksToActivateOrDeactivate.Add(task);
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    private void TryActivateDayTasks()
    {
        // Runs on the core loop's new-day actions and during both init paths. Battle-finished
        // tasks are re-evaluated first, then every task with a DayOfGameplay requirement, whatever
        // day it names.
        TryActivateBastionBattleFinishedTasks();
        TryActivateTriggersWithRequirementType(TodoRequirementType.DayOfGameplay);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.DayOfGameplay, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    private void TryActivateOrDeactivateBedOwned()
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.BedOwned);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.BedOwned, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }


    public void ForceCompleteParentTask(int parentId)
    {
        // The parent is marked completed (analytics only the first time) and taken off the active
        // list directly, without checking its requirements. The TasksCompleted cascade runs even
        // when the id was already completed, and the UI is refreshed before the TasksActive check.
        if (!_completedTasks.Contains(parentId))
        {
            _completedTasks.Add(parentId);
            AnalyticsManager.AddTaskCompletedAnalytics(parentId);
        }

        TodoElement parentTask = AllTasks.Find(x => x.Id == parentId);
        if (_activeTasks.Contains(parentTask))
        {
            _activeTasks.Remove(parentTask);
        }

        TryActivateOrDeactivateTaskOtherTasksCompleted(parentTask);

        RefreshTasksList();
        TryActivateOrDeactivateTaskOtherTasksActive(parentTask);
    }

    /// <summary>
    /// This function checks activation conditions and booleans:
    /// - if activation conditions have been met, activate the task
    /// - if task is child, try to activate its parent
    /// - if task is a part of a child, don't refresh the task list
    /// - if task is currently inactive, check if task requirements have been met
    /// </summary>
    /// <param name="task"></param>
    public void TryActivateOrDeactivateTask(TodoElement task, bool refreshTaskList = true, bool alreadyDelayedTask = false, bool forceDeactivate = false)
    {
        // Skips tasks outside the list, parent tasks and one-time tasks already completed. A
        // parent enters the active list only as a side effect of one of its children being
        // activated below.
        if (!_alltasks.Contains(task) || task.ParentTask || task.OneTimeTaskCompleted)
        {
            return;
        }

        #region Activating or deactivating task
        // The phase decides which requirement set applies: an inactive task is checked for
        // activation, an active one for deactivation. A delayed call always takes the activation
        // branch, and forceDeactivate overrides both.
        bool activating = (_activeTasks.Contains(task) && !alreadyDelayedTask) ? false : true;

        if (forceDeactivate)
        {
            activating = false;
        }

        List<TodoRequirement> requirementsToRemove = new List<TodoRequirement>();

        List<TodoRequirement> requirements = activating ? task.ActivationRequirements : task.DeactivationRequirements;
        string specialExpression = activating ? task.ActivationSpecialExpression : task.DeactivationSpecialExpression;

        bool activationConditionsMet;
        // An empty requirement list counts as met, so a task with no activation requirements
        // activates on its first check. Otherwise GetRequirementsState gives one bool per
        // requirement in list order, RpnEvaluate combines them with the expression, and
        // forceDeactivate makes the result true.
        if (requirements.Count == 0)
        {
            activationConditionsMet = true;
        }
        else
        {
            activationConditionsMet = RpnEvaluate.CheckExpression(
                GetRequirementsState(task, requirements, out requirementsToRemove),
                specialExpression) || forceDeactivate;
        }

        if (!activationConditionsMet)
        {
            //not met
            return;
        }
        #endregion

        if (activating)
        {
            // task is inactive
            if (!_activeTasks.Contains(task) || (task.IsChild && !task.OneTimeTask))
            {
                // A positive TimeDelay hands the work to AddTaskWithDelay unless this call is
                // already the delayed one; repeatable children never wait.
                if (!alreadyDelayedTask &&
                    task.TimeDelay > 0f &&
                    (!task.IsChild || task.OneTimeTask))
                {
                    AddTaskWithDelay(task);
                }
                else
                {
                    TodoElement parentTask = null;
                    bool parentActivated = false;

                    // Met activation requirements flagged RemoveAfterActivation are dropped from
                    // the list and the expression renumbered, so they are not checked again.
                    RemoveArgumentsFromTask(requirements, requirementsToRemove, ref task.ActivationSpecialExpression);

                    // Activating a child whose parent is inactive also adds the parent, unless
                    // that parent is one-time and already completed.
                    if (task.IsChild && !_activeTasks.Exists(x => x.Id == task.ParentId))
                    {
                        parentTask = _alltasks.Find(x => x.Id == task.ParentId);
                        if (parentTask != null)
                        {
                            if (!parentTask.OneTimeTask || !_completedTasks.Contains(parentTask.Id))
                            {
                                _activeTasks.Add(parentTask);
                                parentActivated = true;
                            }
                        }
                    }

                    if (!_activeTasks.Contains(task))
                    {
                        _activeTasks.Add(task);
                    }

                    Debug.Log("Activating task: " + task.Id);

                    // A repeatable child that comes back is no longer listed as completed, so it
                    // can be completed again later.
                    if (task.IsChild && !task.OneTimeTask && _completedTasks.Contains(task.Id))
                    {
                        _completedTasks.Remove(task.Id);
                    }

                    // The deactivation requirements are checked at once. If they already hold, any
                    // parent added just for this task is removed again and the recursive call,
                    // which now sees the task active, completes it; that call does its own
                    // TasksActive check and optional refresh, so this one returns.
                    bool deactivationConditionsMet = RpnEvaluate.CheckExpression(
                        GetRequirementsState(task, task.DeactivationRequirements, out requirementsToRemove),
                        task.DeactivationSpecialExpression);

                    if (deactivationConditionsMet)
                    {
                        if (parentActivated)
                        {
                            Debug.Log("Instant deactivating parent task: " + parentTask.Id);
                            _activeTasks.Remove(parentTask);
                        }

                        Debug.Log("Instant deactivating task after activating: " + task.Id);
                        TryActivateOrDeactivateTask(task, refreshTaskList, false, forceDeactivate);
                        RemoveArgumentsFromTask(task.DeactivationRequirements, requirementsToRemove.FindAll(x => task.DeactivationRequirements.Contains(x)), ref task.DeactivationSpecialExpression);
                        return; // do not refresh lists
                    }
                }
            }
        }
        else
        {
            // task is active
            if (_activeTasks.Contains(task))
            {
                _activeTasks.Remove(task);
            }

            // One-time tasks are marked so the guard at the top ignores them from now on.
            if (task.OneTimeTask)
            {
                task.OneTimeTaskCompleted = true;
            }

            // Met deactivation requirements flagged for removal are dropped and the deactivation
            // expression renumbered.
            RemoveArgumentsFromTask(requirements, requirementsToRemove, ref task.DeactivationSpecialExpression);

            // Completion bookkeeping, analytics and the TasksCompleted cascade run only when the
            // id is recorded for the first time.
            if (!_completedTasks.Contains(task.Id))
            {
                _completedTasks.Add(task.Id);
                AnalyticsManager.AddTaskCompletedAnalytics(task.Id);
                TryActivateOrDeactivateTaskOtherTasksCompleted(task);
            }

            // The battle simulator is notified on every deactivation, even one for an id that was
            // already completed.
            StaticTagFinder.BastionManager.BattleSimulator.OnTaskDeactivated(task);
        }

        // refresh tasks
        if (refreshTaskList)
        {
            RefreshTasksList();
        }

        // Tasks whose TasksActive requirement names this task are re-checked after both activation
        // and deactivation.
        TryActivateOrDeactivateTaskOtherTasksActive(task);
    }

    private void RemoveArgumentsFromTask(List<TodoRequirement> requirements, List<TodoRequirement> requirementsToRemove, ref string specialExpression) 
    {
        // Nothing to do unless both lists have entries.
        if(requirements == null || requirements.Count == 0 || requirementsToRemove == null || requirementsToRemove.Count == 0)
        {
            return;
        }

        // Each removed requirement is turned into its index in the list, and the indexes are
        // sorted ascending.
        List<int> indexesWhichHasToBeRemoved = new List<int>();
        for (int i = 0; i < requirementsToRemove.Count; i++)
        {
            indexesWhichHasToBeRemoved.Add(requirements.IndexOf(requirementsToRemove[i]));
        }
        indexesWhichHasToBeRemoved.Sort((x, y) => x.CompareTo(y));

        // Expression arguments are requirement indexes. After the removed ones leave the
        // expression, each remaining argument is lowered by the number of removed indexes below
        // it; for example, with requirements 0 to 3 and index 1 removed, argument 2 becomes 1 and
        // argument 3 becomes 2.
        string removedArgumentsExpression = RpnEvaluate.RemoveArgumentsFromExpression(specialExpression, indexesWhichHasToBeRemoved);

        // we must repplace all arguments which are GREATER than indexesWhichHasToBeRemoved
        List<int> allArgumentsFromExpression = RpnEvaluate.GetAllArgumentsFromExpression(removedArgumentsExpression);

        SortedDictionary<int, int> argumentsToReplace = new SortedDictionary<int, int>();
        for (int i = 0; i < allArgumentsFromExpression.Count; i++)
        {
            int argument = allArgumentsFromExpression[i];

            int newArgument = argument - CountAllArgumentsLowerThanNumber(indexesWhichHasToBeRemoved, argument);
            if(newArgument != argument)
            {
                argumentsToReplace.Add(argument, argument - CountAllArgumentsLowerThanNumber(indexesWhichHasToBeRemoved, argument));
            }
        }
        specialExpression = removedArgumentsExpression;
        Debug.Log("New special expression: " + specialExpression);
        foreach (var item in argumentsToReplace)
        {
            specialExpression = specialExpression.Replace(item.Key.ToString(), item.Value.ToString());
            Debug.LogFormat("Replaced {0} with {1}", item.Key.ToString(), item.Value.ToString());
        }
        Debug.Log("Special expression after removing arguments: " + specialExpression);

        // Requirements are removed from the highest index down, so earlier removals do not shift
        // indexes still to be removed; out-of-range indexes, such as -1 for a requirement not
        // found, are skipped.
        for (int i = indexesWhichHasToBeRemoved.Count - 1; i > -1; i--)
        {
            int indexToRemove = indexesWhichHasToBeRemoved[i];
            if (indexToRemove >= 0 && indexToRemove < requirements.Count)
            {
                requirements.RemoveAt(indexToRemove);
            }
        }
    }

    private int CountAllArgumentsLowerThanNumber(List<int> arguments, int number)
    {
        // Counts the removed indexes below the given argument; for example, removed {0, 2} and
        // argument 3 give 2, so argument 3 becomes 1.
        int added = 0;
        for (int i = 0; i < arguments.Count; i++)
        {
            if(arguments[i] < number)
            {
                added++;
            }
        }
        return added;
    }

    //this function allows to add tasks with delays. It must be played after calculations is ended (check every single descendant task)
    private void AddTaskWithDelay(TodoElement task)
    {
        // Outside a started day in castle mode the delay is skipped and the task is activated at
        // once as an already-delayed call.
        if(!StaticTagFinder.CoreLoop.DayStarted && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
        {
            TryActivateOrDeactivateTask(task, forceDeactivate: false, refreshTaskList: true, alreadyDelayedTask: true);
        }
        else
        {
            // Otherwise a coroutine waits TimeDelay seconds. If one is already stored for this
            // task id it is stopped and removed, and the recursive call starts a fresh one, so the
            // wait restarts from zero.
            if (!_delayedTaskCoroutines.ContainsKey(task.Id))
            {
                Coroutine coroutine = StartCoroutine(DelayTaskRoutine(task));
                _delayedTaskCoroutines.Add(task.Id, coroutine);
            }
            else
            {
                Coroutine coroutine = _delayedTaskCoroutines[task.Id];
                _delayedTaskCoroutines.Remove(task.Id);
                StopCoroutine(coroutine);

                AddTaskWithDelay(task);
            }
        }
    }

    //delay routine for every added task
    private IEnumerator DelayTaskRoutine(TodoElement task)
    {
        // WaitForSeconds counts scaled time, so the wait stretches or pauses with Time.timeScale.
        yield return new WaitForSeconds(task.TimeDelay);

        // Calls back in with alreadyDelayedTask set, so the activation branch runs without
        // starting another delay; the requirements are checked again at this point.
        TryActivateOrDeactivateTask(task, refreshTaskList: true, alreadyDelayedTask: true);
    }

    /// <summary>
    /// Refreshes the tasks list if requested
    /// </summary>
    /// <param name="task"></param>
    public void TryDeactivateTask(TodoElement task,  bool refreshTaskList = true)
    {
        // No task state changes here; the UI is only refreshed when asked.
        if (refreshTaskList)
        {
            RefreshTasksList();
        }
    }

    public List<bool> GetRequirementsState(TodoElement task, List<TodoRequirement> requirements, out List<TodoRequirement> requirementsToRemove)
    {
        List<bool> conditions = new List<bool>();
        // Collects the met requirements flagged RemoveAfterActivation, in reverse list order. The
        // caller turns them into sorted indexes, so that order does not matter there.
        requirementsToRemove = new List<TodoRequirement>();

        // checking conditions backwards
        for (int i = requirements.Count - 1; i > -1; i--)
        {
            // Every requirement is evaluated, even after one fails, because the expression needs
            // one bool per index; some checks also have side effects, such as rewriting the task
            // message.
            bool conditionMet = IsRequirementMet(task, requirements[i]);
            if(conditionMet && requirements[i].RemoveAfterActivation)
            {
                requirementsToRemove.Add(requirements[i]);
            }
            conditions.Add(conditionMet);
        }
        conditions.Reverse();
        //this functions works with bool table but booleans check from the last, so it is needed manulaly reverse. (aplyExpression [0, 1, 2] not [2, 1, 0])
        return conditions;
    }

    /// <summary>
    /// Checking if requirements are met - switch based on todo requirement type
    /// </summary>
    /// <param name="task"></param>
    /// <param name="requirement"></param>
    /// <returns></returns>
    public bool IsRequirementMet(TodoElement task, TodoRequirement requirement)
    {
        // The task is null when a trigger is checked; only the ItemOwned and CharacterStatus
        // branches use it, and both handle null.
        if (requirement.TodoRequirementType == TodoRequirementType.TextEvents)
        {
            return CheckTextEventRequirement(requirement.NodeTriggersData);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.PileCollected)
        {
            return _collectedPileIds.Contains(requirement.PileId);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.ItemOwned)
        {
            Inventory inventory = StaticTagFinder.InventoryManager.GetInventoryBasedOnRequirementType(requirement.RequirementInventoryType);
            return CheckItemOwnedRequirement(inventory, requirement.RequirementInventoryType, requirement.RelationshipOfOrder, requirement.Resources, task);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.ItemEquipped)
        {
            return CheckItemEquippedRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.TasksCompleted)
        {
            return CheckCompletedTasksRequirement(requirement.OtherTasks);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.TasksActive)
        {
            return CheckActiveTasksRequirement(requirement.OtherTasks);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.BuildingBuilt)
        {
            return CheckBuildingBuildRequirement(requirement.BuildingId);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.BuildingUnderConstruction)
        {
            return CheckBuildingUnderConstructionRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.BuildingDamage)
        {
            return CheckBuildingDamageRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.CharacterStatus)
        {
            return CheckCharacterStatusRequirementAndChangeMessageIfNeeded(task, requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.AnimalStatus)
        {
            return CheckAnimalStatusRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.DayOfGameplay)
        {
            return CheckDayOfGameplayRequirement(requirement.Day, requirement.RelationshipOfOrder);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.BedOwned)
        {
            return CheckBedOwnedRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.BastionBattleTick)
        {
            return CheckBastionBattleTickRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.TrebuchetPileCreated)
        {
            return CheckTrebuchetPileCreatedRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.TrebuchetPilesCollected)
        {
            return CheckTrebuchetPilesCollectedRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.FireStarted)
        {
            return CheckFireStartedRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.FireStopped)
        {
            return CheckFireStoppedRequirement(requirement);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.BattleFinished)
        {
            return CheckBastionBattleFinishedRequirement(requirement.BattleId, requirement.Condition);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.PlayableCharactersMaxCapReached)
        {
            // Met once the playable character count reaches the maximum; an equal count qualifies.
            return StaticTagFinder.CharactersRefManager.GetPlayableCharacters().Count >= CharacterConstants.MaxCharactersCount;
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.CharacterInTheCurrentPlayerRooster)
        {
            return CheckCharacterInPlayerRoosterRequirement(requirement.CharacterIds);
        }
        else if (requirement.TodoRequirementType == TodoRequirementType.Layer)
        {
            return CheckLayerRequirement(requirement.OtherTasks);
        }

        else if(requirement.TodoRequirementType == TodoRequirementType.BastionStrength || requirement.TodoRequirementType == TodoRequirementType.BastionSoldiers ||
                requirement.TodoRequirementType == TodoRequirementType.BastionFortifications || requirement.TodoRequirementType == TodoRequirementType.BastionArmament ||
                requirement.TodoRequirementType == TodoRequirementType.BastionApprovisation || requirement.TodoRequirementType == TodoRequirementType.BastionMorale)
        {
            return BastionStatusChecker.CheckBastionStatusRequirement(requirement.BastionRequirementData);
        }

        // Any requirement type not handled above counts as met.
        return true;
    }

    private bool CheckItemEquippedRequirement(TodoRequirement requirement)
    {
        // A first-time requirement stays met once OnEqChanged has seen the item, even after it is
        // unequipped.
        if (requirement.FirstTimeEquipped)
        {
            return _firstTimeEquippedItems.Contains(requirement.ItemId);
        }
        else
        {
            GameMode gameMode = StaticTagFinder.GameModeManager.ActualMode;
            // Otherwise the game mode decides: in scavenge mode only the scavenger's equipment
            // counts (false without a scavenger), in castle mode any playable character's
            // equipment counts, and in other modes the result is false.
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                Character character = StaticTagFinder.ScavengeManager.ScavengerCharacter;
                if (character != null)
                {
                    return character.Equipment.HaveAnyItemOfIdInEquipment(requirement.ItemId);
                }
            }
            else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
            {
                // we check the characters avaliable for the player to use ie the ones avaliable for the current game.
                List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
                for (int j = 0; j < characters.Count; j++)
                {
                    Character character = characters[j];
                    if (character.Equipment.HaveAnyItemOfId(requirement.ItemId))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Check if tasks on the list are active
    /// </summary>
    /// <param name="tasks"></param>
    /// <returns></returns>
    public bool CheckActiveTasksRequirement(List<int> tasks)
    {
        // Each listed id must appear in the set built by GetActiveTasksWithChilds; an empty list
        // passes.
        List<int> activeTasksWithChilds = GetActiveTasksWithChilds(tasks);

        for (int i = 0; i < tasks.Count; i++)
        {
            if (!activeTasksWithChilds.Contains(tasks[i]))
            {
                return false;
            }
        }
        return true;
    }

    private List<int> GetActiveTasksWithChilds(List<int> tasks)
    {
        // For each listed id that is an active parent, adds the child ids its UI element reports
        // as active, or nothing if the UI has no element for it. Other active ids are added as
        // they are, and inactive ids add nothing.
        List<int> activeChilds = new List<int>();
        for (int i = 0; i < tasks.Count; i++)
        {
            TodoElement task = _activeTasks.Find(x => x.Id == tasks[i]);
            if (task != null && task.ParentTask)
            {
                UiTodoElement element = UiWindow.TryGetUiTaskWithId(task.Id);
                if (element != null)
                {
                    List<int> childTasks = element.GetActiveChilds();
                    for (int j = 0; j < childTasks.Count; j++)
                    {
                        if (!activeChilds.Contains(childTasks[j]))
                        {
                            activeChilds.Add(childTasks[j]);
                        }
                    }
                }
            }
            else if (_activeTasks.Exists(x => x.Id == tasks[i]))
            {
                if (!activeChilds.Contains(tasks[i]))
                {
                    activeChilds.Add(tasks[i]);
                }
            }
        }
        return activeChilds;
    }

    public bool CheckCompletedTasksRequirement(List<int> tasks)
    {
        // All listed ids must be completed; an empty list passes.
        for (int i = 0; i < tasks.Count; i++)
        {
            if (!_completedTasks.Exists(x => x == tasks[i]))
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckTextEventRequirement(List<NodeObjectTriggerData> textEventsData)
    {
        // Every entry must hold: a root-only entry needs its root activated, and a node entry
        // needs that node stored under its root. An entry that is neither fails, and an empty list
        // passes.
        for (int i = 0; i < textEventsData.Count; i++)
        {
            bool performed = false;
            NodeObjectTriggerData textEventData = textEventsData[i];
            if (textEventData.IsRootNodeTrigger && !textEventData.IsNodeTrigger && _activatedNodes.ContainsKey(textEventData.RootNodeId))
            {
                performed = true;
            }
            else if(textEventData.IsNodeTrigger && _activatedNodes.ContainsKey(textEventData.RootNodeId) && 
                _activatedNodes[textEventData.RootNodeId].Contains(textEventData.NodeId))
            {
                performed = true;
            }
            if (!performed)
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckBuildingBuildRequirement(int buildingId)
    {
        return _buildingsBuilt.Contains(buildingId);
    }

    private bool CheckBuildingDamageRequirement(TodoRequirement requirement)
    {
        return StaticTagFinder.InteractiveObjectManager.CheckBuildingDamageRequirement(
            requirement.BuildingId, requirement.RelationshipOfOrder, requirement.BuildingDamagePercent);
    }

    private bool CheckBuildingUnderConstructionRequirement(TodoRequirement requirement)
    {
        // Looks for this building id among buildings currently under construction, skipping null
        // entries.
        return BuildingController.Instance.BuildingsUnderConstruction.Exists(x => x != null && x.Building != null
            && x.Building.BuildingId == requirement.BuildingId);
    }

    private bool CheckCharacterStatusRequirementAndChangeMessageIfNeeded(TodoElement task, TodoRequirement requirement)
    { 
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        List<CharacterStatusData> charSt = requirement.CharacterStatuses;

        bool wholeResult = true; // True if we would like for example ally having status so he can rest (he meet conditions)
        // Entries are walked from last to first and each one must hold. An any-character entry
        // passes if some playable character matches, and the message takes the last matching
        // character's name. A specific entry fails only when that playable character fails; an id
        // not among playable characters does not fail it. Since each rewrite starts from the
        // cached text, the earliest entry's rewrite is the one kept.
        for (int k = charSt.Count - 1; k > -1; k--)
        {
            CharacterStatusData charStatusData = charSt[k];

            if (charStatusData.AnyCharacter)
            {
                bool anyCharacterMatches = false;
                for (int i = 0; i < characters.Count; i++)
                {
                    if (characters[i].Statistics.CharacterStatusCheck(charStatusData))
                    {
                        anyCharacterMatches = true;
                        if (task != null)
                            task.Message = _cachedMessages[task.Id].Replace("#", characters[i].NameTag);
                    }
                }
                if (!anyCharacterMatches)
                {
                    wholeResult = false;
                }
            }
            else
            {
                Character character = characters.Find(x => x.Id == charStatusData.CharacterId);

                if (character != null)
                {
                    if (!character.Statistics.CharacterStatusCheck(charStatusData))
                    {
                        wholeResult = false;
                    }
                    else
                    {
                        if (task != null)
                            task.Message = _cachedMessages[task.Id].Replace("#", character.NameTag);
                    }
                }
            }
        }
        return wholeResult;
    }

    private bool CheckAnimalStatusRequirement(TodoRequirement requirement)
    {
        List<AnimalStatusData> animSt = requirement.AnimalStatuses;

        for (int i = 0; i < animSt.Count; i++)
        {
            AnimalStatusData animalStatusData = animSt[i];

            for (int j = 0; j < _allAnimals.Count; j++)
            {
                AnimalAgentManager animal = _allAnimals[j];

                // Animals are matched to a status entry by comparing their data id with
                // AnimalStatusType.
                if (animal.AnimalData.Id == animSt[i].AnimalStatusType)
                {
                    if (AnimalStatusCheck(animalStatusData, animal))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        return true;
    }

    private bool AnimalStatusCheck(AnimalStatusData animalStatusData, AnimalAgentManager animal)
    {
        if (animalStatusData.RelationshipOfOrder == RelationshipOfOrder.HigherThanOrExactly)
        {
            // HigherThanOrExactly means the feed value is at least Value, and LowerThan means it is at most
            // Value. Both bounds are inclusive, unlike the day and bed checks.
            if (animal.AnimalFoodSystem.FeedValue < animalStatusData.Value)
            {
                return false;
            }
        }
        else if (animalStatusData.RelationshipOfOrder == RelationshipOfOrder.Exactly)
        {
            if (animal.AnimalFoodSystem.FeedValue != animalStatusData.Value)
            {
                return false;
            }
        }
        else if (animalStatusData.RelationshipOfOrder == RelationshipOfOrder.LowerThan)
        {
            if (animal.AnimalFoodSystem.FeedValue > animalStatusData.Value)
            {
                return false;
            }
        }
        // Any other relation passes.
        return true;
    }

    public bool CheckDayOfGameplayRequirement(int day, RelationshipOfOrder relOfOrder)
    {
        bool ok = false;
        int currentDay = Castle.Day;
        int dayOfRequirement = day;
        if (relOfOrder == RelationshipOfOrder.HigherThanOrExactly)
        {
            // HigherThanOrExactly is inclusive here, so day 5 satisfies day >= 5. LowerThan is strict, so day 5
            // fails day < 5. Any other relation gives false.
            ok = currentDay >= dayOfRequirement;
        }
        else if (relOfOrder == RelationshipOfOrder.LowerThan)
        {
            ok = currentDay < dayOfRequirement;
        }
        else if (relOfOrder == RelationshipOfOrder.Exactly)
        {
            ok = currentDay == dayOfRequirement;
        }
        return ok;
    }

    private bool CheckBedOwnedRequirement(TodoRequirement requirement)
    {
        bool ok = false;
        int bedsOwned = requirement.BedsOwned;
        // Counts beds in dormitories. Unlike the day check, Any is handled and means at least one
        // bed: 0 beds fail Any, and with BedsOwned 2, two beds pass HigherThanOrExactly and
        // Exactly but fail LowerThan.
        int currentBedsOwned = StaticTagFinder.InteractiveObjectManager.GetBedsInDormitoriesCount();
        int dayOfRequirement = requirement.Day;
        if (requirement.RelationshipOfOrder == RelationshipOfOrder.HigherThanOrExactly)
        {
            ok = currentBedsOwned >= bedsOwned;
        }
        else if (requirement.RelationshipOfOrder == RelationshipOfOrder.LowerThan)
        {
            ok = currentBedsOwned < bedsOwned;
        }
        else if (requirement.RelationshipOfOrder == RelationshipOfOrder.Exactly)
        {
            ok = currentBedsOwned == bedsOwned;
        }
        else if (requirement.RelationshipOfOrder == RelationshipOfOrder.Any)
        {
            ok = currentBedsOwned > 0;
        }
        return ok;
    }

    private bool CheckBastionBattleTickRequirement(TodoRequirement requirement)
    {
        // Met while the simulator's last consequence category equals the one the requirement
        // names.
        return StaticTagFinder.BastionManager.BattleSimulator.LastBastionConsequenceCategory == requirement.BastionConsequenceCategory;
    }

    public bool CheckBastionBattleFinishedRequirement(int battleId, bool occuredYesterday)
    {
        BastionInitData bastionInitData = StaticTagFinder.BastionManager.InitData;
        int attacks = bastionInitData.Attacks.Count;
        // Battle ids outside the configured attack list are never met. With the flag set, only a
        // result stored for the previous day counts (on day 6 it must carry day 5); without it, a
        // result for this battle on any day counts.
        if (battleId < attacks && battleId >= 0)
        {
            BastionAttack bastionAttack = bastionInitData.Attacks[battleId];
            
            if (occuredYesterday)
            {
                return StaticTagFinder.BastionManager.BattleSummaryResults.Exists(x => x.Day == Castle.Day - 1 && x.BattleId == battleId);
            }
            else
            {
                return StaticTagFinder.BastionManager.BattleSummaryResults.Exists(x => x.BattleId == battleId);
            }
        }
        return false;
    }

    public void TryActivateBastionBattleFinishedTasks()
    {
        // Called at the start of TryActivateDayTasks, so battle results are evaluated before
        // day-based tasks.
        TryActivateTriggersWithRequirementType(TodoRequirementType.BattleFinished);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.BattleFinished, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public void TryActivateBastionCategoryTasks()
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.BastionBattleTick);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.BastionBattleTick, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }
    public void TryActivateBastionStatusTasks()
    {
        if(IsInitialized)
        {
            // Does nothing before initialization; otherwise each bastion requirement kind is
            // converted to its task requirement type and handled separately, each with its own UI
            // refresh.
            BastionRequirementType[] reqTypes = (BastionRequirementType[])Enum.GetValues(typeof(BastionRequirementType));
            for (int i = 0; i < reqTypes.Length; i++)
            {
                TryActivateBastionStatusTasks(reqTypes[i]);
            }
        }
    }

    public void TryActivateBastionStatusTasks(BastionRequirementType reqType)
    {
        TodoRequirementType todoType = BastionStatusChecker.ConvertToTodoRequirement(reqType);

        TryActivateTriggersWithRequirementType(todoType);
        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, todoType, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public void TryActivateCharacterMaxCapReachedTasks()
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.PlayableCharactersMaxCapReached);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        // The trigger pass above runs before this null check, so triggers are still evaluated when
        // no task list exists yet.
        if (_alltasks == null)
        {
            return;
        }
        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.PlayableCharactersMaxCapReached, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], refreshTaskList: false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public void TryActivateCharacterInPlayerRoosterTasks()
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.CharacterInTheCurrentPlayerRooster);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        if (_alltasks == null)
        {
            return;
        }
        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.CharacterInTheCurrentPlayerRooster, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public void TryActivateTrebuchetPileCreatedTasks(bool isCorpse)
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.TrebuchetPileCreated);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.TrebuchetPileCreated, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    // Only requirements for the same pile kind, corpse or not, select the task.
                    if (requirements[j].IsCorpse == isCorpse)
                    {
                        if (!tasksToActivateOrDeactivate.Contains(task))
                        {
                            tasksToActivateOrDeactivate.Add(task);
                            break;
                        }
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public void TryActivateDeactivateTrebuchetPilesCollectedTasks(bool isCorpse)
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.TrebuchetPilesCollected);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.TrebuchetPilesCollected, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (requirements[j].IsCorpse == isCorpse)
                    {
                        if (!tasksToActivateOrDeactivate.Contains(task))
                        {
                            tasksToActivateOrDeactivate.Add(task);
                            break;
                        }
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    public void TryActivateDeactivateFireTasks(bool fireStopped)
    {
        // The flag chooses which of the two fire requirement types is re-checked, for triggers and
        // for tasks alike.
        TryActivateTriggersWithRequirementType(fireStopped ? TodoRequirementType.FireStopped : TodoRequirementType.FireStarted);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, fireStopped ? TodoRequirementType.FireStopped : TodoRequirementType.FireStarted, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    private bool CheckTrebuchetPileCreatedRequirement(TodoRequirement requirement)
    {
        // For ordinary piles, created means not all piles are collected; for corpses it means at
        // least one corpse is registered. The collected check below is the exact opposite of each.
        if (!requirement.IsCorpse)
        {
            return !StaticTagFinder.TrebuchetAttack.AreAllPilesCollected();
        }
        else
        {
            return StaticTagFinder.TrebuchetAttack.RegistredCorpses.Count > 0;
        }
    }

    private bool CheckTrebuchetPilesCollectedRequirement(TodoRequirement requirement)
    {
        if (!requirement.IsCorpse)
        {
            return StaticTagFinder.TrebuchetAttack.AreAllPilesCollected();
        }
        else
        {
            return StaticTagFinder.TrebuchetAttack.RegistredCorpses.Count == 0;
        }
    }

    private bool CheckFireStartedRequirement(TodoRequirement requirement)
    {
        return StaticTagFinder.TrebuchetAttack.IsAnyBuildingOnFire();
    }

    private bool CheckFireStoppedRequirement(TodoRequirement requirement)
    {
        return !StaticTagFinder.TrebuchetAttack.IsAnyBuildingOnFire();
    }

    public bool CheckCharacterInPlayerRoosterRequirement(List<uint> characterIds)
    {
        // Every listed character id must be playable; an empty list passes.
        List<Character> chars = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < characterIds.Count; i++)
        {
            if (!chars.Exists(x => x.Id == characterIds[i]))
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckLayerRequirement(List<int> layers)
    {
        // The layer list comes from the requirement's OtherTasks field; met when the selected game
        // layer is one of its values.
        return layers.Contains(StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer);
    }

    public void TryActivateLayerTasksTasks()
    {
        TryActivateTriggersWithRequirementType(TodoRequirementType.Layer);

        List<TodoElement> tasksToActivateOrDeactivate = new List<TodoElement>();

        if (_alltasks == null)
        {
            return;
        }
        for (int i = 0; i < _alltasks.Count; i++)
        {
            TodoElement task = _alltasks[i];

            List<TodoRequirement> requirements;
            if (HasRequirementsOfTypeForTask(task, TodoRequirementType.Layer, out requirements))
            {
                for (int j = 0; j < requirements.Count; j++)
                {
                    if (!tasksToActivateOrDeactivate.Contains(task))
                    {
                        tasksToActivateOrDeactivate.Add(task);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < tasksToActivateOrDeactivate.Count; i++)
        {
            TryActivateOrDeactivateTask(tasksToActivateOrDeactivate[i], false);
        }

        if (tasksToActivateOrDeactivate.Count > 0)
        {
            RefreshTasksList();
        }
    }

    /// <summary>
    /// Checks if task have a requirement of given type and returns true if so
    /// also gives a list of tasks in "requirements" parameter
    /// </summary>
    /// <param name="task"></param>
    /// <param name="requirementType"></param>
    private bool HasRequirementsOfTypeForTask(TodoElement task, TodoRequirementType requirementType, out List<TodoRequirement> requirements)
    {
        // Uses the same phase rule as TryActivateOrDeactivateTask, without the delayed-call case:
        // inactive tasks expose activation requirements and active ones deactivation requirements,
        // so a task is selected only when the change can affect its next transition.
        bool activating = _activeTasks.Contains(task) ? false : true;

        requirements = new List<TodoRequirement>();

        List<TodoRequirement> requirementsToCheck = activating ? task.ActivationRequirements : task.DeactivationRequirements;

        bool hasRequirements = false;
        for (int i = 0; i < requirementsToCheck.Count; i++)
        {
            if(requirementsToCheck[i].TodoRequirementType == requirementType)
            {
                requirements.Add(requirementsToCheck[i]);
                hasRequirements = true;
            }
        }

        return hasRequirements;
    }

    //refreshes the list on the UI, called by all option above after done
    public void RefreshTasksList()
    {
        // Hands the UI the active list itself, in activation order.
        UiWindow.RefreshTasks(_activeTasks);
    }

    public string GetCompletedTextEventsAnalyticsData()
    {
        // One line per activated root with its node ids separated by spaces; for example, root 4
        // with nodes 1 and 2 gives "4: 1 2 ".
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("Completed text events: ");
        foreach (var item in _activatedNodes)
        {
            System.Text.StringBuilder childNodesSb = new System.Text.StringBuilder();

            for (int j = 0; j < item.Value.Count; j++)
            {
                childNodesSb.AppendFormat("{0} ", item.Value[j]);
            }

            sb.AppendLine(string.Format("{0}: {1}", item.Key, childNodesSb.ToString()));

        }
        return sb.ToString();
    }

    public void TryActivateTrigger(TriggerElement triggerElement)
    {
        // Triggers use the same evaluation as tasks but with no task, so task-bound checks fall
        // back: items sent since activation count as false and no message is rewritten. An empty
        // requirement list always fires.
        List<TodoRequirement> allRequirementsToRemove = new List<TodoRequirement>();

        List<TodoRequirement> requirements = triggerElement.ActivationRequirements;

        List<bool> booleans = GetRequirementsState(null, requirements, out allRequirementsToRemove);
        bool activationConditionsMet = requirements.Count == 0 ? true : RpnEvaluate.CheckExpression(booleans, triggerElement.SpecialExpression);

        Debug.LogFormat("[TRIGGER SYSTEM] Try activate trigger. Effect: {0}, expression: {1}, expression met: {2}", triggerElement.TriggerEfectType, triggerElement.SpecialExpression, activationConditionsMet);

        if (activationConditionsMet)
        {
            // The activator registered for this element performs the effect; the element must be
            // registered, since the dictionary is indexed directly.
            _triggerElements[triggerElement].Activate(triggerElement.TriggerEfectType, triggerElement.Index);
            // Met requirements flagged for removal are dropped and the expression renumbered. An
            // expression left empty becomes -1, an index no requirement has, so the index checks
            // in the trigger scans never match it.
            RemoveArgumentsFromTask(triggerElement.ActivationRequirements, allRequirementsToRemove, ref triggerElement.SpecialExpression);
            if(string.IsNullOrEmpty(triggerElement.SpecialExpression))
            {
                triggerElement.SpecialExpression = "-1";
            }
        }
    }

    public void RegisterTriggerElement(ITriggerActivator obj, TriggerElement triggerElement)
    {
        // The first registration wins; a second activator for the same element is ignored.
        if(!_triggerElements.ContainsKey(triggerElement))
        {
            _triggerElements.Add(triggerElement, obj);
        }
    }

    public void UnregisterTriggerElement(TriggerElement triggerElement)
    {
        if (_triggerElements.ContainsKey(triggerElement))
        {
            _triggerElements.Remove(triggerElement);
        }
    }

    private void TryActivateTriggersWithRequirementType(TodoRequirementType reqType)
    {
        foreach (var item in _triggerElements)
        {
            TriggerElement triggerElement = item.Key;

            List<TodoRequirement> requirements = triggerElement.ActivationRequirements;

            // A trigger is re-evaluated only when one of its requirements of this type is still
            // referenced by its expression, so requirements already removed from the expression no
            // longer cause re-checks.
            if (triggerElement.HasRequirementOfType(reqType))
            {
                List<int> specialExpressionArguments = RpnEvaluate.GetAllArgumentsFromExpression(triggerElement.SpecialExpression);

                bool reqTypeFound = false;

                for (int i = 0; i < requirements.Count; i++)
                {
                    if (specialExpressionArguments.Contains(i) && requirements[i].TodoRequirementType == reqType)
                    {
                        reqTypeFound = true;
                    }
                }

                if (reqTypeFound)
                {
                    TryActivateTrigger(triggerElement);
                }
                
            }
        }
    }

    private void TryActivateTextEventTriggers(int rootNodeId, int nodeId)
    {
        foreach (var item in _triggerElements)
        {
            TriggerElement triggerElement = item.Key;

            List<TodoRequirement> requirements = triggerElement.ActivationRequirements;
            if(triggerElement.HasRequirementOfType(TodoRequirementType.TextEvents))
            {
                List<int> specialExpressionArguments = RpnEvaluate.GetAllArgumentsFromExpression(triggerElement.SpecialExpression);

                bool reqTypeFound = false;

                // Narrower than the typed scan: a trigger is re-evaluated only when a requirement
                // still referenced by its expression contains this exact root and node pair, with
                // -1 standing for the root itself.
                for (int i = 0; i < requirements.Count; i++)
                {
                    for (int j = 0; j < requirements[i].NodeTriggersData.Count; j++)
                    {
                        NodeObjectTriggerData data = requirements[i].NodeTriggersData[j];

                        if (data.IsTheSame(rootNodeId, nodeId) && specialExpressionArguments.Contains(i))
                        {
                            reqTypeFound = true;
                        }
                    }
                }

                if (reqTypeFound)
                {
                    Debug.LogFormat("[TRIGGER SYSTEM] Try activate trigger from text event: {0} node {1}. Effect: {2} Expression: {3}", rootNodeId, nodeId, triggerElement.TriggerEfectType, triggerElement.SpecialExpression);
                    TryActivateTrigger(triggerElement);
                }
            }
        }
    }
}
