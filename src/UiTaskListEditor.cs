using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTaskListEditor : MonoBehaviour
{
    public UiEditorSelectableElementTaskList UiEditorTodoElementItemPrefab;
    public Button UiAddNewTodoElementButton;
    public UiCharacterPropToggle UiBackToCastleToggle;
    public ScrollRect TaskSelectScrollRect;
    public InputField BrowserInputField;
    public UiTaskListBastionSectionEditor UiTaskListBastionSectionEditorPrefab;
    public Transform UiBastionTasksEditorHolder;
    /// <summary>
    /// These four section editors are created once and reused across refreshes.
    /// </summary>
    private UiTaskListBastionSectionEditor _uiBastionFortifcationsEdit;
    private UiTaskListBastionSectionEditor _uiBastionArmamentEdit;
    private UiTaskListBastionSectionEditor _uiBastionFoodEdit;
    private UiTaskListBastionSectionEditor _uiBastionWaterEdit;
    private bool _uiBastionSectionsInitialized;

    public UiTodoElementEdit UiTodoElementEdit;
    public Transform TodoElementItemsHolder;

    public UiAddTaskRequirementContextMenu UiAddTaskRequirementContextMenu;

    public TodoElement SelectedTodoElement { get; private set; }

    /// <summary>
    /// Runs a linear search on every access and returns null when no row holds the selected
    /// element.
    /// </summary>
    public UiEditorSelectableElementTaskList SelectedUiTask => _uiTaskSelectableElements.Find(x => x.TodoElement == SelectedTodoElement);

    private List<UiEditorSelectableElementTaskList> _uiTaskSelectableElements = new List<UiEditorSelectableElementTaskList>();

    private TodoSystemData _todoSystemData;

    public void Init()
    {
        _todoSystemData = EditorSTF.ModData.TodoSystemData;
        // Drops a selection whose element has been removed, so the detail editor is never given an
        // element that is no longer in the list.
        if (!_todoSystemData.ToDoElements.Contains(SelectedTodoElement))
            SelectedTodoElement = null;

        UiTodoElementEdit.Init(SelectedTodoElement, this);
        UiBackToCastleToggle.SetAction(x => { _todoSystemData.ShowBackToCastleTask = x; }, _todoSystemData.ShowBackToCastleTask);

        InitTodoElementItems();
        InitBastionTasks();
    }

    private void InitBastionTasks()
    {
        // The flag makes sure the sections are instantiated only once; later calls just rebind
        // them to the current data objects.
        if (!_uiBastionSectionsInitialized)
        {
            _uiBastionFortifcationsEdit = Instantiate(UiTaskListBastionSectionEditorPrefab, UiBastionTasksEditorHolder);
            _uiBastionArmamentEdit = Instantiate(UiTaskListBastionSectionEditorPrefab, UiBastionTasksEditorHolder);
            _uiBastionFoodEdit = Instantiate(UiTaskListBastionSectionEditorPrefab, UiBastionTasksEditorHolder);
            _uiBastionWaterEdit = Instantiate(UiTaskListBastionSectionEditorPrefab, UiBastionTasksEditorHolder);
            _uiBastionSectionsInitialized = true;
        }

        _uiBastionFortifcationsEdit.Init(_todoSystemData.FortifactionsTaskData, "Fortifactions");
        _uiBastionArmamentEdit.Init(_todoSystemData.ArmamentTaskData, "Armament");
        _uiBastionFoodEdit.Init(_todoSystemData.FoodTaskData, "Food");
        _uiBastionWaterEdit.Init(_todoSystemData.WaterTaskData, "Water");
    }

    private void InitTodoElementItems()
    {
        for (var i = 0; i < _uiTaskSelectableElements.Count; i++)
        {
            Destroy(_uiTaskSelectableElements[i].gameObject);
        }

        _uiTaskSelectableElements.Clear();

        for (var i = 0; i < _todoSystemData.ToDoElements.Count; i++)
        {
            var todoElement = _todoSystemData.ToDoElements[i];
            var instance = Instantiate(UiEditorTodoElementItemPrefab, TodoElementItemsHolder);
            // Each row receives the list and its index in that list, not just the element.
            instance.Init(this, _todoSystemData.ToDoElements, i);
            _uiTaskSelectableElements.Add(instance);
        }

        ClearBrowser();
        SetSelectedTodoElementsColors();
        // Moves the add button's container after the newly appended rows, so it stays at the
        // bottom.
        UiAddNewTodoElementButton.transform.parent.SetAsLastSibling();
    }

    private void SetSelectedTodoElementsColors()
    {
        for (var i = 0; i < _todoSystemData.ToDoElements.Count; i++)
        {
            var todoElement = _todoSystemData.ToDoElements[i];
            var instance = _uiTaskSelectableElements[i];
            instance.SetSelectedColor(SelectedTodoElement == todoElement);
        }
    }

    public void SelectTodoElement(TodoElement todoElement)
    {
        SelectedTodoElement = todoElement;
        UiTodoElementEdit.Init(SelectedTodoElement, this);
        SetSelectedTodoElementsColors();
    }

    public void AddTodoElement()
    {
        var TodoElement = new TodoElement();
        // The id is assigned before the element is added, so the new element's own id is not
        // counted when the next free id is looked up.
        TodoElement.Id = GetNextUniqueId();
        _todoSystemData.ToDoElements.Add(TodoElement);
        Refresh();
        StartCoroutine(ForceScrollDown());
    }

    IEnumerator ForceScrollDown()
    {
        // Waiting until the end of the frame lets the rebuilt rows lay out before the position is
        // set; a vertical position of 0 is the bottom of the list.
        yield return new WaitForEndOfFrame();
        Canvas.ForceUpdateCanvases();
        TaskSelectScrollRect.verticalNormalizedPosition = 0f;
        Canvas.ForceUpdateCanvases();
    }

    IEnumerator ForceScrollToPos(Vector2 pos)
    {
        yield return new WaitForEndOfFrame();
        Canvas.ForceUpdateCanvases();
        TaskSelectScrollRect.normalizedPosition = pos;
        Canvas.ForceUpdateCanvases();
    }

    public void RemoveTodoElement(TodoElement todoElement)
    {
        var id = todoElement.Id;
        // The position is captured before the rebuild so it can be restored afterwards.
        var currentScrollRectPosition = TaskSelectScrollRect.normalizedPosition;
        _todoSystemData.ToDoElements.Remove(todoElement);

        var TodoElements = _todoSystemData.ToDoElements;

        for (var i = 0; i < TodoElements.Count; i++)
        {
            var TodoElement = TodoElements[i];
            // Only parent tasks keep child id lists, so stripping the removed id from them keeps
            // other tasks from referring to the deleted element.
            if (TodoElement.ParentTask)
            {
                TodoElement.ChildTasks.RemoveAll(x => x == id);
            }
        }

        Refresh();
        StartCoroutine(ForceScrollToPos(currentScrollRectPosition));
    }

    public void MoveUpElement(TodoElement todoElement)
    {
        var currentScrollRectPosition = TaskSelectScrollRect.normalizedPosition;

        var index = _todoSystemData.ToDoElements.IndexOf(todoElement);
        // Moves the element one slot toward the front of the list, and the rebuild then reorders
        // the rows to match.
        _todoSystemData.ToDoElements.Move(index, index - 1);

        Refresh();
        StartCoroutine(ForceScrollToPos(currentScrollRectPosition));
    }

    public void MoveDownElement(TodoElement todoElement)
    {
        var currentScrollRectPosition = TaskSelectScrollRect.normalizedPosition;

        var index = _todoSystemData.ToDoElements.IndexOf(todoElement);
        _todoSystemData.ToDoElements.Move(index, index + 1);

        Refresh();
        StartCoroutine(ForceScrollToPos(currentScrollRectPosition));
    }

    /// <summary>
    /// Returns the smallest non-negative id not in use. For example, ids {0,1,3} sort so that index
    /// 2 holds 3, which is greater than 2, so 2 is returned. Ids {0,1,2} return 3, and an empty
    /// list returns 0.
    /// </summary>
    private int GetNextUniqueId()
    {
        // Sorts a copy so the order of the data list is not changed.
        var copy = new List<TodoElement>(_todoSystemData.ToDoElements);
        copy.Sort((x, y) => x.Id - y.Id);

        for (var i = 0; i < copy.Count; ++i)
        {
            if (copy[i].Id > i)
                return i;
        }

        return copy.Count;
    }

    public void RefreshLabelOfSelectedTodoElement()
    {
        if (SelectedUiTask != null)
            SelectedUiTask.RefreshLabel();
    }

    public void RefreshAllLabels()
    {
        for (var i = 0; i < _uiTaskSelectableElements.Count; i++)
        {
            _uiTaskSelectableElements[i].RefreshLabel();
        }
    }

    public void Refresh()
    {
        Init();
    }

    public void OpenTaskRequirementContextMenu(bool isActivation = true)
    {
        UiAddTaskRequirementContextMenu.Init(this, SelectedTodoElement, isActivation);
    }

    public void AddRequirementToCurrentTask(TodoRequirementType requirementType, bool isActivationRequirement)
    {
        if (SelectedTodoElement != null)
        {
            if (isActivationRequirement)
            {
                SelectedTodoElement.ActivationRequirements.Add(new TodoRequirement(requirementType));
            }
            else
            {
                SelectedTodoElement.DeactivationRequirements.Add(new TodoRequirement(requirementType));
            }

            UiTodoElementEdit.RefreshRequirements();
        }
    }

    public void OnRequirementAdded()
    {
        UiTodoElementEdit.TryToRestoreActivationDeactivationScrollBarPositions();
    }

    public void UpdateOnInputValueChanged(string input)
    {
        // Blank input shows every row again.
        if (input.IsNullOrWhiteSpace() || input == string.Empty)
        {
            for (var i = 0; i < _uiTaskSelectableElements.Count; ++i)
            {
                _uiTaskSelectableElements[i].gameObject.SetActive(true);
            }

            return;
        }

        input = input.ToLower().NormalizePolishCharacters();

        for (var i = 0; i < _uiTaskSelectableElements.Count; ++i)
        {
            var uiCharacter = _uiTaskSelectableElements[i];
            // A label shorter than the query cannot contain it.
            if (input.Length > uiCharacter.LabelText.text.Length)
            {
                uiCharacter.gameObject.SetActive(false);
                continue;
            }

            var skip = false;
            // This is a case-insensitive substring search. For each position whose normalized
            // character equals the query's first character and that has room for the whole query,
            // the substring at that position is compared. For example, the query "ab" against the
            // label "Cab" matches at position 1.
            for (var j = 0; j < uiCharacter.LabelText.text.Length; ++j)
            {
                var letter = uiCharacter.LabelText.text[j].ToString().ToLower().NormalizePolishCharacters();
                if (letter.Equals(input[0].ToString()) && j + input.Length <= uiCharacter.LabelText.text.Length)
                {
                    var word = uiCharacter.LabelText.text.Substring(j, input.Length).ToLower().NormalizePolishCharacters();
                    if (word.Equals(input))
                    {
                        skip = true;
                    }
                }
            }

            // A row stays visible only if a match was found somewhere in its label.
            uiCharacter.gameObject.SetActive(skip);
        }
    }

    public void ClearBrowser()
    {
        BrowserInputField.text = string.Empty;
    }

    public void SelectBrowserInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectBrowserInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
