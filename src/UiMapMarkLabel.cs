/*
 * Editable row for one map mark. The text input writes into the mark's Text and the preview's
 * tooltip, the icon button opens the shared icon picker and stores the chosen paths, and the
 * delete button removes the mark from the speaker the row was set up with. The mark data is held
 * by reference, so edits go straight into the speaker's list. After a delete, the owning window's
 * Refresh rebuilds every row, this one included.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiMapMarkLabel : MonoBehaviour
{
	public TextMeshProUGUI AdditionalButtonInfoText;
	public Transform TagInputFieldHolder;
	public UiInteractionButton UiButtonPreview;

	public UiTagInputFieldDisplay UiTagInputFieldDisplay;

	public Button DeleteButton;

	private InteractiveSpeaker _interactiveSpeaker;
	private PileObjectSpeaker _pileSpeaker;
	private TextEventSpeaker _textEventSpeaker;
	
	private MapMarkData _mapMarkData;

	private UiMapMarkEditorWindow _controller;

	public void Init(UiMapMarkEditorWindow controller, InteractiveSpeaker interactiveSpeaker, MapMarkData markData)
	{
		_controller = controller;
		_mapMarkData = markData;
		_interactiveSpeaker = interactiveSpeaker;
		InitUi();
	}
	
	public void Init(UiMapMarkEditorWindow controller, TextEventSpeaker textEventSpeaker, MapMarkData markData)
	{
		_controller = controller;
		_mapMarkData = markData;
		_textEventSpeaker = textEventSpeaker;
		InitUi();
	}
	
	public void Init(UiMapMarkEditorWindow controller, PileObjectSpeaker pileSpeaker, MapMarkData markData)
	{
		_controller = controller;
		_mapMarkData = markData;
		_pileSpeaker = pileSpeaker;
		InitUi();
	}

	private void InitUi()
	{
		// The input display is created only when the prefab did not already assign one.
		if (UiTagInputFieldDisplay == null)
		{
			UiTagInputFieldDisplay = Instantiate(EditorSTF.UiEditorManager.UiTagInputFieldDisplayPrefab, TagInputFieldHolder);
		}
		
		UiTagInputFieldDisplay.Init_old(_mapMarkData.Text, SetText, 0.0f, 0.0f);

		UiButtonPreview.SetButtonSprites(_mapMarkData.IconPaths, null, null);
	}

	private void SetText(string text)
	{
		_mapMarkData.Text = text;
		UiButtonPreview.InitTooltip(text);
	}

	/// <summary>
	/// Each label is set up through one Init overload, so only one speaker reference is non-null
	/// here and only one removal runs.
	/// </summary>
	public void DeleteClick()
	{
		if (_interactiveSpeaker != null)
		{
			_interactiveSpeaker.RemoveMapMarkData(_mapMarkData);
		}
		else if (_pileSpeaker != null)
		{
			_pileSpeaker.RemoveMapMarkData(_mapMarkData);
		}
		else if (_textEventSpeaker != null)
		{
			_textEventSpeaker.RemoveMapMarkData(_mapMarkData);
		}
		
		_controller.Refresh();
	}

	public void ChangeIconClick()
	{
		EditorSTF.UiEditorManager.UiInteractionIconSelectWindow.OpenWindow(OnIconSelected, _mapMarkData.IconPaths);
	}

	private void OnIconSelected(InteractiveButtonIconPaths paths)
	{
		_mapMarkData.IconPaths = paths;
		UiButtonPreview.SetButtonSprites(_mapMarkData.IconPaths, null, null);
	}
}
