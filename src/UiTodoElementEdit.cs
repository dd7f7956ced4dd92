using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTodoElementEdit : MonoBehaviour
{

    public InputField ActivationRequirementsInputField;
    public InputField DeactivationRequirementsInputField;
    public UiTextTooltip UiActivationExpressionTextTooltip;
    public UiTextTooltip UiDeactivationExpressionTextTooltip;
    public Transform TogglesHolder;
    public Transform IdDelayInputFieldHolder;
    public Transform TagInputFieldHolder;
    public Transform ActivationRequirementsHolder;
    public Transform DeactivationRequirementsHolder;
    public UiOtherTaskSelect UiChildTaskSelectPrefab;
    public GameObject RequirementsHolder;
    public GameObject ParentOptionsHolder;
    public Transform ChildTasksHolder;
    public GameObject AddNewChildTaskButtonHolder;

    /// <summary>
    /// Added to the parent checkbox on first use and reused after that.
    /// </summary>
    private UiTextTooltip _uiParentTooltip;

    public UiRequirementLabelItem UiRequirementLabelItemPrefab;
    public Button AddActivationRequirementButton;
    public Button AddDeactivationRequirementButton;
    public Sprite InputFieldErrorBorderSprite;
    public Sprite InputFieldDefaultBorderSprite;
    public Sprite InputFieldRemovingArgumentSprite;
    public ScrollRect ActivationScrollRect;
    public ScrollRect DeactivationScrollRect;

    /// <summary>
    /// Holds the running scroll coroutine. While it is non-null, new scroll requests are dropped
    /// rather than queued, and each coroutine clears it when it finishes.
    /// </summary>
    private Coroutine ScrollerCoroutine;

    /// <summary>
    /// Generated on the first Init and reused for later elements. SetParentOptions treats element 0
    /// as the parent checkbox.
    /// </summary>
    private UiValueEditorEdit[] _uiTogglesInfo;
    private UiValueEditorEdit _uiIdInfo;
    private UiValueEditorEdit _uiDelayInfo;
    private UiValueEditorEdit _uiMessageInfo;

    private TodoElement _todoElement;

    private List<UiOtherTaskSelect> _uiChildTasks = new List<UiOtherTaskSelect>();

    /// <summary>
    /// Requirement rows are pooled: they are hidden and reused by index, never destroyed.
    /// </summary>
    private List<UiRequirementLabelItem> _uiActivationRequirements = new List<UiRequirementLabelItem>();
    private List<UiRequirementLabelItem> _uiDeactivationRequirements = new List<UiRequirementLabelItem>();

    private UiTaskListEditor _controller;

    /// <summary>
    /// The '#' is replaced by the expression as it would read after the flagged requirements are
    /// removed.
    /// </summary>
    private string _removalTooltipText = "Some requirements will be removed after activation. Logic expression after removal: #";

    public void Init(TodoElement todoElement, UiTaskListEditor controller) {        
        // A null element only hides the editor; the previous controller and element stay bound.
        if (todoElement == null) {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        _controller = controller;
        _todoElement = todoElement;

        ActivationRequirementsInputField.text = _todoElement.ActivationSpecialExpression;
        DeactivationRequirementsInputField.text = _todoElement.DeactivationSpecialExpression;

        // Later calls only rebind the existing editors to the new element, so the same editors
        // serve every element. Toggle edits run RefreshOnEdit, which re-lays out the parent
        // options when ParentTask changes.
        if (_uiTogglesInfo == null) _uiTogglesInfo = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_todoElement, TogglesHolder, RefreshOnEdit, null, ValueEditorEditType.Default, new string[] { "TodoElementToggle" });
        else { EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_todoElement, _uiTogglesInfo, new string[] { "TodoElementToggle" }); }

        // Id edits go through CanIdBeChanged and TimeDelay edits through CanTimeDelayBeChanged.
        // Message edits call RefreshOnEdit to update the list label.
        if (_uiIdInfo == null) _uiIdInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoElement, "Id", IdDelayInputFieldHolder, null, CanIdBeChanged);
        else { EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoElement, "Id", _uiIdInfo); }

        if (_uiDelayInfo == null) _uiDelayInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoElement, "TimeDelay", IdDelayInputFieldHolder, null, CanTimeDelayBeChanged);
        else { EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoElement, "TimeDelay", _uiDelayInfo); }

        if (_uiMessageInfo == null) _uiMessageInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoElement, "Message", TagInputFieldHolder, RefreshOnEdit);
        else { EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoElement, "Message", _uiMessageInfo); }

        // This must come after the toggles exist, because it reads _uiTogglesInfo[0].
        SetParentOptions();

        InitActivationDeactivationRequirements();
        SetSpecialExpressionInputFiledsColor();
    }

    /// <summary>
    /// Shows either the requirements section or the parent section, depending on ParentTask. The
    /// checkbox is locked with a tooltip when another parent already lists this task. Child rows
    /// are destroyed and recreated, one per Id in ChildTasks. Find yields null for an Id that is no
    /// longer in the list, and that null is passed to the row as it is.
    /// </summary>
    public void SetParentOptions() {
        RequirementsHolder.SetActive(!_todoElement.ParentTask);
        ParentOptionsHolder.SetActive(_todoElement.ParentTask);
        UiCheckboxEditorEdit parentToggle = _uiTogglesInfo[0] as UiCheckboxEditorEdit;
        
        if (CanThisTaskBecomeParent()) {
            parentToggle.SetInteractable(true);
            SetParentTooltip(parentToggle, false);
        }
        else {
            parentToggle.SetInteractable(false);
            SetParentTooltip(parentToggle, true);
        }

        for (int i = 0; i < _uiChildTasks.Count; i++) {
            Destroy(_uiChildTasks[i].gameObject);
        }
        _uiChildTasks.Clear();

        for (int i = 0; i < _todoElement.ChildTasks.Count; i++) {
            var uiOtherTaskSelect = Instantiate(UiChildTaskSelectPrefab, ChildTasksHolder);
            var selectedTask = EditorSTF.ModData.TodoSystemData.ToDoElements.Find(x => x.Id == _todoElement.ChildTasks[i]);
            uiOtherTaskSelect.Init(this, _todoElement, selectedTask, i);
            _uiChildTasks.Add(uiOtherTaskSelect);
        }
        // Keeps the add-child button below the recreated rows.
        AddNewChildTaskButtonHolder.transform.SetAsLastSibling();
    }

    private void SetParentTooltip(UiCheckboxEditorEdit uiParentCheckbox, bool state) {
        // The tooltip component is added only once. A false state clears its text by setting an
        // empty string.
        if (_uiParentTooltip == null) { _uiParentTooltip = uiParentCheckbox.gameObject.AddComponent<UiTextTooltip>(); }
        _uiParentTooltip.SetTranslatedTooltip(state ? "Task is already a child of another parent" : string.Empty);
    }

    /// <summary>
    /// Returns false on the first parent task whose ChildTasks contains this element's Id.
    /// Otherwise it returns true, including when the list is empty.
    /// </summary>
    private bool CanThisTaskBecomeParent() {
        var tasks = EditorSTF.ModData.TodoSystemData.ToDoElements;
        for (int i = 0; i < tasks.Count; i++) {
            var task = tasks[i];
            if (task.ParentTask && task.ChildTasks.Contains(_todoElement.Id)) { return false; }
        }
        return true;
    }

    /// <summary>
    /// Adds the first task, in list order, that passes IsTaskAvailable(int). For example, with
    /// tasks A (a parent with child B), B and C, A is skipped as a parent and B as a child, so C is
    /// added. An error sound plays when no task qualifies.
    /// </summary>
    public void AddNewChildTask() {
        TodoElement taskCanBeAdded = null;

        var tasks = EditorSTF.ModData.TodoSystemData.ToDoElements;
        for (int i = 0; i < tasks.Count; i++) {
            if (IsTaskAvailable(tasks[i].Id)) {
                taskCanBeAdded = tasks[i];
                break;
            }
        }

        if (taskCanBeAdded != null)
        {
            _todoElement.ChildTasks.Add(taskCanBeAdded.Id);
            SetParentOptions();
        }
        else {
            StaticTagFinder.AudioController.PlayErrorSound();
        }
    }

    /// <summary>
    /// Reports why a task is unavailable. The current task is checked first. Then, scanning in list
    /// order, the first task that either is a parent listing the Id as a child (which sets
    /// parentId) or is that Id itself as a parent (which sets isParent) ends the search. parentId
    /// stays -1 unless a parent was found.
    /// </summary>
    public bool IsTaskAvailable(int id, out bool isCurrentTask, out int parentId, out bool isParent) {
        var tasks = EditorSTF.ModData.TodoSystemData.ToDoElements;

        isCurrentTask = _todoElement.Id == id;
        parentId = -1;
        isParent = false;
        if (isCurrentTask) return false;

        for (int i = 0; i < tasks.Count; i++) {
            var task = tasks[i];

            if (task.ParentTask && task.ChildTasks.Contains(id)) {
                parentId = task.Id;
                return false;
            }

            if(task.ParentTask && task.Id == id) {
                isParent = true;
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The Id is unavailable if it is any parent, or if any parent lists it as a child. It is not
    /// compared with the current task itself.
    /// </summary>
    public bool IsTaskAvailable(int id) {
        var tasks = EditorSTF.ModData.TodoSystemData.ToDoElements;

        for (int i = 0; i < tasks.Count; i++) {
            var task = tasks[i];
            if (task.ParentTask) {
                if (task.ChildTasks.Contains(id) || task.Id == id) {
                    return false;
                }
            }
        }
        return true;
    }

    public TodoElement GetCurrentTodoElement() {
        return _todoElement;
    }

    /// <summary>
    /// Each field gets the default or error border and a tooltip that is enabled only when there is
    /// error text. A valid expression whose list has any requirement flagged RemoveAfterActivation
    /// then gets the removal border instead. Its tooltip is replaced with a preview of the
    /// expression after removal.
    /// </summary>
    private void SetSpecialExpressionInputFiledsColor() {
        string activationErrorText;
        string deactivationErrorText;

        bool isSpecialExpressionActivationCorrect = CheckExpression(_todoElement.ActivationSpecialExpression, _todoElement.ActivationRequirements, out activationErrorText);
        bool isSpecialExpressionDeactivationCorrect = CheckExpression(_todoElement.DeactivationSpecialExpression, _todoElement.DeactivationRequirements, out deactivationErrorText);
        UiActivationExpressionTextTooltip.TooltipTranslationTag = activationErrorText;
        UiActivationExpressionTextTooltip.enabled = !string.IsNullOrEmpty(activationErrorText);
        UiDeactivationExpressionTextTooltip.TooltipTranslationTag = deactivationErrorText;
        UiDeactivationExpressionTextTooltip.enabled = !string.IsNullOrEmpty(deactivationErrorText);

        ActivationRequirementsInputField.image.sprite = isSpecialExpressionActivationCorrect ? InputFieldDefaultBorderSprite : InputFieldErrorBorderSprite;
        DeactivationRequirementsInputField.image.sprite = isSpecialExpressionDeactivationCorrect ? InputFieldDefaultBorderSprite : InputFieldErrorBorderSprite;

        //Applying this field only if there is no error in the input expression
        if (isSpecialExpressionActivationCorrect) {
            if (_todoElement.ActivationRequirements.Exists(x => x.RemoveAfterActivation)) {
                ActivationRequirementsInputField.image.sprite = InputFieldRemovingArgumentSprite;

                // The values are requirement list indices, not Ids.
                var argumentsIds = GetRemovedRequirementsIds(_todoElement.ActivationSpecialExpression, _todoElement.ActivationRequirements);
                string postRemovalExpression = RpnEvaluate.RemoveArgumentsFromExpression(_todoElement.ActivationSpecialExpression, argumentsIds);
                UiActivationExpressionTextTooltip.TooltipTranslationTag = _removalTooltipText.Replace("#", postRemovalExpression);
                UiActivationExpressionTextTooltip.enabled = true;
            }
        }
        if (isSpecialExpressionDeactivationCorrect) {
            if (_todoElement.DeactivationRequirements.Exists(x => x.RemoveAfterActivation)) {
                DeactivationRequirementsInputField.image.sprite = InputFieldRemovingArgumentSprite;

                var argumentsIds = GetRemovedRequirementsIds(_todoElement.DeactivationSpecialExpression, _todoElement.DeactivationRequirements);
                string postRemovalExpression = RpnEvaluate.RemoveArgumentsFromExpression(_todoElement.DeactivationSpecialExpression, argumentsIds);
                UiDeactivationExpressionTextTooltip.TooltipTranslationTag = _removalTooltipText.Replace("#", postRemovalExpression);
                UiDeactivationExpressionTextTooltip.enabled = true;
            }
        }
    }

    /// <summary>
    /// Collects the indices of flagged requirements. For example, flags false, true, true give 1
    /// and 2.
    /// </summary>
    private List<int> GetRemovedRequirementsIds(string expression, List<TodoRequirement> requirements) {
        List<int> removedIds = new List<int>();
        for (int i = 0; i < requirements.Count; i++) {
            if (requirements[i].RemoveAfterActivation) { removedIds.Add(i); }
        }
        return removedIds;
    }

    /// <summary>
    /// With no requirements, the expression is valid only when it is null or empty. With
    /// requirements, it must be non-empty, and is then checked by RpnEvaluate against the
    /// requirement count, which also supplies errorText.
    /// </summary>
    private bool CheckExpression(string expression, List<TodoRequirement> requirements, out string errorText) {
        if (requirements.Count == 0) {
            errorText = string.Empty;
            if (!string.IsNullOrEmpty(expression)) {
                errorText = "Special expression wouldn't work if there is no arguments below";
                return false;
            }
            else { return true; }
        }

        bool isExpressionEmpty = expression.IsNullOrWhiteSpace() || string.IsNullOrEmpty(expression);

        if (!isExpressionEmpty) {
            return RpnEvaluate.SimpleValidateExpression(expression, requirements.Count, out errorText);
        }
        else {
            errorText = "Special expression can't be empty if you have arguments below";
            return false;
        }
    }

    /// <summary>
    /// Builds a list of the given length with every entry true. For example, 3 gives true, true,
    /// true, and 0 gives an empty list.
    /// </summary>
    private List<bool> GetAllMetRequirementsTempList(int requirementsCount) {
        var list = new List<bool>();
        for (int i = 0; i < requirementsCount; i++) {
            list.Add(true);
        }
        return list;
    }

    /// <summary>
    /// All pooled rows are hidden first, then row i is re-initialized and shown if it exists, or
    /// created otherwise. For example, with 5 pooled activation rows and 2 requirements, rows 0 and
    /// 1 are reused and rows 2 to 4 stay hidden.
    /// </summary>
    private void InitActivationDeactivationRequirements() {
        for (int i = 0; i < _uiActivationRequirements.Count; i++) {
            _uiActivationRequirements[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _uiDeactivationRequirements.Count; i++) {
            _uiDeactivationRequirements[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _todoElement.ActivationRequirements.Count; i++)         {
            // This is true when i is greater than or equal to the pool size, meaning no row exists
            // yet for this index.
            if(i > _uiActivationRequirements.Count - 1) {
                var go = Instantiate(UiRequirementLabelItemPrefab, ActivationRequirementsHolder);
                go.Init(this, _todoElement, _todoElement.ActivationRequirements[i], true);
                _uiActivationRequirements.Add(go);
            }
            else {
                var correctItem = _uiActivationRequirements[i];
                correctItem.Init(this, _todoElement, _todoElement.ActivationRequirements[i], true);
                correctItem.gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < _todoElement.DeactivationRequirements.Count; i++) {
            if (i > _uiDeactivationRequirements.Count - 1) {
                var go = Instantiate(UiRequirementLabelItemPrefab, DeactivationRequirementsHolder);
                go.Init(this, _todoElement, _todoElement.DeactivationRequirements[i], false);
                _uiDeactivationRequirements.Add(go);
            }
            else {
                var correctItem = _uiDeactivationRequirements[i];
                correctItem.Init(this, _todoElement, _todoElement.DeactivationRequirements[i], false);
                correctItem.gameObject.SetActive(true);
            }
        }

        // Keeps both add buttons below their requirement rows.
        AddActivationRequirementButton.transform.parent.SetAsLastSibling();
        AddDeactivationRequirementButton.transform.parent.SetAsLastSibling();
    }

    /// <summary>
    /// Updates the element's label in the list, then re-lays out the parent options, so changing
    /// ParentTask swaps the visible section.
    /// </summary>
    private void RefreshOnEdit() {
        _controller.RefreshLabelOfSelectedTodoElement();
        SetParentOptions();
    }

    /// <summary>
    /// Stores the text in the element and revalidates both expressions and their tooltips.
    /// </summary>
    public void UpdateActivationSpecialExpression(string input) {
        _todoElement.ActivationSpecialExpression = input;
        SetSpecialExpressionInputFiledsColor();
    }

    public void UpdateDeactivationSpecialExpression(string input) {
        _todoElement.DeactivationSpecialExpression = input;
        SetSpecialExpressionInputFiledsColor();
    }

    /// <summary>
    /// true selects the activation list and false the deactivation list for the controller's
    /// context menu.
    /// </summary>
    public void AddActivationTaskRequirementClick() {
        _controller.OpenTaskRequirementContextMenu(true);
    }

    public void AddDeactivationTaskRequirementClick() {
        _controller.OpenTaskRequirementContextMenu(false);
    }

    /// <summary>
    /// Accepted only when the input passes TryPositiveIntParse and no task already uses that Id.
    /// This also rejects the element's own current Id. For example, with tasks 1 and 2, "3" is
    /// accepted and "2" is rejected.
    /// </summary>
    private bool CanIdBeChanged(string input) {
        int val;
        return input.TryPositiveIntParse(out val) && EditorSTF.ModData.TodoSystemData.ToDoElements.Find(x => x.Id == val) == null;
    }

    /// <summary>
    /// Accepted when the input passes TryPositiveFloatParse.
    /// </summary>
    private bool CanTimeDelayBeChanged(string input) {
        float val;
        return input.TryPositiveFloatParse(out val);
    }

    public void RefreshRequirements() {
        InitActivationDeactivationRequirements();
        SetSpecialExpressionInputFiledsColor();
    }

    /// <summary>
    /// Restores both requirement scroll views using one coroutine.
    /// </summary>
    public void TryToRestoreActivationDeactivationScrollBarPositions() {
        TryToRestoreScrollBarPositions(ActivationScrollRect, DeactivationScrollRect);
    }

    /// <summary>
    /// Dropped if another scroll coroutine is running or the view is inactive.
    /// </summary>
    public void TryToScrollDownScrollBar(ScrollRect scrollRect) {
        if (ScrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy) {
            ScrollerCoroutine = StartCoroutine(ForceScrollDown(scrollRect));
        }
    }

    public void TryToRestoreScrollRectPosition(ScrollRect scrollRect) {
        if (ScrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy) {
            ScrollerCoroutine = StartCoroutine(ForceScrollToPos(scrollRect));
        }
    }

    /// <summary>
    /// Activity is not checked here; the coroutine checks each view after the wait.
    /// </summary>
    public void TryToRestoreScrollBarPositions(ScrollRect scrollRect1, ScrollRect scrollRect2) {
        if (ScrollerCoroutine == null) {
            ScrollerCoroutine = StartCoroutine(RestoreScrollBarPositions(scrollRect1, scrollRect2));
        }
    }

    private System.Collections.IEnumerator RestoreScrollBarPositions(ScrollRect scrollRect1, ScrollRect scrollRect2) {//Workaround, ScrollView doesn't keep the scrollbar position
        // Positions are captured before the frame's layout pass and reapplied at the end of the
        // frame, only to views that are still active. The slot is then freed for the next request.
        Vector2 pos1 = scrollRect1.normalizedPosition;
        Vector2 pos2 = scrollRect2.normalizedPosition;
        yield return new WaitForEndOfFrame();
        if (scrollRect1.gameObject.activeInHierarchy) {
            scrollRect1.normalizedPosition = pos1;
        }
        if (scrollRect2.gameObject.activeInHierarchy) {
            scrollRect2.normalizedPosition = pos2;
        }
        ScrollerCoroutine = null;
    }

    private System.Collections.IEnumerator ForceScrollDown(ScrollRect rectToScroll) {
        yield return new WaitForEndOfFrame();
        if (rectToScroll.gameObject.activeInHierarchy) {
            // A vertical normalized position of 0 is the bottom of the content.
            rectToScroll.verticalNormalizedPosition = 0;
        }        
        ScrollerCoroutine = null;
    }

    private System.Collections.IEnumerator ForceScrollToPos(ScrollRect rectToRestore) {
        Vector2 pos = rectToRestore.normalizedPosition;
        yield return new WaitForEndOfFrame();
        if (rectToRestore.gameObject.activeInHierarchy) {
            rectToRestore.normalizedPosition = pos;
        }
        ScrollerCoroutine = null;
    }

    /// <summary>
    /// Select and Deselect set and clear the static IsInputFieldActive flag, so each select needs a
    /// matching deselect or the flag stays set.
    /// </summary>
    public void SelectInputField() {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField() {
        EditorHotkeysController.IsInputFieldActive = false;
    }

}
