/*
 * Looks up a to-do element by the id passed to Init and shows its translated message in a label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRequiredQuest : MonoBehaviour
{
	public TextMeshProUGUI LabelText;
	public void Init (int id) {
		var todoElement = EditorSTF.ModData.TodoSystemData.ToDoElements.Find(x => x.Id == id);
		// An id with no matching element leaves the label text unchanged.
		if (todoElement != null) {
			LabelText.text = LanguageManager.Translate(todoElement.Message);
		}
	}
}
