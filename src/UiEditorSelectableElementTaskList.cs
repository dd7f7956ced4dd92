/*
 * A list row for one task in the task-list editor, bound by Init to the shared element list and
 * its index. RefreshLabel shows the id, the translated message and a day/night icon, and enables
 * the move buttons by position. Select, move and confirmed delete clicks go to the controller;
 * after a move, the row re-reads its index from the shared list, so it follows whatever order the
 * controller left.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEditorSelectableElementTaskList : UiEditorSelectableElement
{
    public Button MoveUpButton;
    public Button MoveDownButton;
    public GameObject SelectionImage;

    public Image DayImage;
    public Image NightImage;
    public Image DayNightImage;

    public TextMeshProUGUI LabelText;

    private UiTaskListEditor _controller;
    private List<TodoElement> _allElements;
    private int _index;


    public TodoElement TodoElement { get; private set; }

    public void Init(UiTaskListEditor controller, List<TodoElement> todoElements, int index)
    {
        _index = index;
        _allElements = todoElements;
        _controller = controller;

        TodoElement = todoElements[index];
        RefreshLabel();
    }

    public void RefreshLabel()
    {
        // A null or empty message shows a placeholder instead of being translated; for example, Id
        // 3 with no message gives "[3] <empty>".
        LabelText.text = $"[{TodoElement.Id}] {(string.IsNullOrEmpty(TodoElement.Message) ? "<empty>" : LanguageManager.Translate(TodoElement.Message))}";

        SetDayNightText();

        // Up is disabled on the first row and down on the last; with 4 elements, index 0 allows
        // only down and index 3 allows only up.
        MoveUpButton.interactable = _index > 0;
        MoveDownButton.interactable = _index < _allElements.Count - 1;
    }

    public override void SetSelectedColor(bool state)
    {
        SelectionImage.SetActive(state);
    }

    public override void DeleteClick()
    {
        StaticTagFinder.UiWindowDecision.Init(delegate
        {
            base.DeleteClick();
            _controller.RemoveTodoElement(TodoElement);
        }, $"Are you sure you want to delete task \"{TodoElement.Message}\"? (It cannot be undone)");
    }

    public override void SelectClick()
    {
        base.SelectClick();
        _controller.SelectTodoElement(TodoElement);
    }

    public void MoveUpClick()
    {
        _controller.MoveUpElement(TodoElement);
        // IndexOf gives -1 if the element is no longer in the list.
        _index = _allElements.IndexOf(TodoElement);
    }

    public void MoveDownClick()
    {
        _controller.MoveDownElement(TodoElement);
        _index = _allElements.IndexOf(TodoElement);
    }

    private void SetDayNightText()
    {
        // One icon shows for day only, night only or both; with neither flag set, all three are
        // hidden.
        DayImage.gameObject.SetActive(TodoElement.ActiveDuringDay && !TodoElement.ActiveDuringNight);
        NightImage.gameObject.SetActive(!TodoElement.ActiveDuringDay && TodoElement.ActiveDuringNight);
        DayNightImage.gameObject.SetActive(TodoElement.ActiveDuringDay && TodoElement.ActiveDuringNight);
    }
}
