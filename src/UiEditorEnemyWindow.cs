/*
 * Opens and closes the window for one selected enemy. The close button only tells the enemy's
 * speaker it was unselected, while CloseWindow hides the window.
 */
using static EditorSTF;
using UnityEngine;

public class UiEditorEnemyWindow : UiEditorBaseEditWindow
{
	private EnemyObjectSpeaker _enemySpeaker;

	public void OpenWindow(EnemyObjectSpeaker enemyObjectSpeaker)
	{
		_enemySpeaker = enemyObjectSpeaker;

		gameObject.SetActive(true);

		Refresh();
	}

	public void CloseWindowClick()
	{
		_enemySpeaker.OnObjectUnselected();
	}

	public void CloseWindow()
	{
		gameObject.SetActive(false);
	}

	public void Refresh()
	{
		if (gameObject.activeSelf)
		{
		}
	}
}
