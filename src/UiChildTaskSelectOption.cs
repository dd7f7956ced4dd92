/*
 * Marks one child-task option in a selection list as selectable or not, using a task id read from
 * its label when the option starts. Unavailable tasks are greyed out with NotInteractableColor and
 * get a suffix telling why.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiChildTaskSelectOption : MonoBehaviour
{
    public Toggle Toggle;
    public TextMeshProUGUI TextLabel;
    public Color DefaultColor;
    public Color NotInteractableColor;
    private string _baseText;

    void Start()
    {
        _baseText = TextLabel.text;

        // Takes the text between the first '[' and the next ']'; for example, "Fetch water [12]"
        // splits into "Fetch water ", "12", "" and yields "12".
        string id = TextLabel.text.Split(new char[] { '[', ']' })[1];
        int idAsInt = -1;

        if(int.TryParse(id, out idAsInt))
        {
            bool isCurrentTask = false;
            bool isParentTask = false;
            int hasParentID = -1;

            bool tryAssignOption = EditorSTF.UiEditorManager.UiTodoEditor.UiTodoElementEdit.IsTaskAvailable(idAsInt, out isCurrentTask, out hasParentID, out isParentTask);
            SetInteractable(tryAssignOption);

            if(tryAssignOption)
            {
                TextLabel.text = _baseText;
            }
            else
            {
                // Suffixes are added to _baseText, the label as first read. Current task is
                // checked before parent task, and otherwise the assigned parent ID is shown.
                if(isCurrentTask)
                {
                    TextLabel.text = string.Format("{0} {1}", _baseText, "(current task)");
                }
                else if(isParentTask)
                {
                    TextLabel.text = string.Format("{0} {1}", _baseText, "(parent task)");
                }
                else
                {
                    TextLabel.text = string.Format("{0} (Assigned to parent ID: {1})", _baseText, hasParentID);
                }
            }
        }
        else
        {
            TextLabel.text = _baseText;
            SetInteractable(false);
        }
    }

    void SetInteractable(bool state)
    {
        Toggle.interactable = state;
        TextLabel.color = state ? DefaultColor : NotInteractableColor;
    }
}
