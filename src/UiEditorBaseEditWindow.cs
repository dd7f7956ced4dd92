/*
 * Base for editor windows that show a shared options panel for a list of object speakers. On the
 * first call InitBaseOptions creates the panel in BaseOptionsHolder through the editor manager;
 * later calls re-initialise the same panel with the new list.
 */
using System.Collections.Generic;
using static EditorSTF;
using UnityEngine;

public class UiEditorBaseEditWindow : MonoBehaviour
{
	public Transform BaseOptionsHolder;

	private bool _isBaseOptionsInitialized;

	public UiBaseEditorObjectsOptions UiBaseOptions;

	protected WaypointSpeaker _speaker;

	public bool IsOpen => gameObject.activeSelf;

	protected void InitBaseOptions(List<ObjectSpeaker> objectSpeakers)
	{
		if (!_isBaseOptionsInitialized)
		{
			UiBaseOptions = EditorSTF.UiEditorManager.InitUiEditorBaseOptionsPanel(objectSpeakers, BaseOptionsHolder);
			_isBaseOptionsInitialized = true;
		}
		else
		{
			UiBaseOptions.Init(objectSpeakers);
		}
	}
}
