/*
 * Popup that lists and edits the map marks of one selected speaker, which can be an interactive,
 * pile or text-event speaker. Init casts the speaker to each of the three types, blocks the editor
 * camera, shows the window and builds one label per mark. Labels and the add button call back into
 * Refresh, which runs Init again on whichever reference is set, so every label is rebuilt.
 * CloseWindow unlocks the camera and clears all three references, so Refresh does nothing after
 * the window closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiMapMarkEditorWindow : UiEditorPopUpWindow
{
	public Transform LabelsHolder;
	public Button AddMarkButton;

	private InteractiveSpeaker _selectedSpeaker;
	private PileObjectSpeaker _pileSpeaker;
	private TextEventSpeaker _textEventSpeaker;

	private bool _isScavengeSpeaker;
	
	public UiMapMarkLabel UiMapMarkLabelPrefab;
	private List<UiMapMarkLabel> _uiLabels = new List<UiMapMarkLabel>();

	public void Init(ObjectSpeaker speaker)
	{
		// The if-chains below test these in the order interactive, pile, text event, so the first
		// non-null one decides which mark list is used.
		_selectedSpeaker = speaker as InteractiveSpeaker;
		_pileSpeaker = speaker as PileObjectSpeaker;
		_textEventSpeaker = speaker as TextEventSpeaker;

		// A speaker of none of the three types is ignored: the camera is not blocked and the
		// window keeps its state.
		if (_selectedSpeaker == null && _pileSpeaker == null && _textEventSpeaker == null)
		{
			return;
		}

		EditorSTF.EditorCameraGizmoController.BlockCamera();
		InitScreenBlock();
		gameObject.SetActive(true);
		InitLabels();
	}

	private void InitLabels()
	{
		_isScavengeSpeaker = false;
		// Old labels are destroyed on every rebuild, since Refresh calls Init again after each add
		// or delete.
		for (int i = 0; i < _uiLabels.Count; i++)
		{
			Destroy(_uiLabels[i].gameObject);
		}
		_uiLabels.Clear();
		
		if (_selectedSpeaker != null)
		{
			// A speaker with a ScavengeSpawner keeps a fixed set of marks. Its delete buttons are
			// hidden, each label shows a state text chosen by its index, and the add button is
			// hidden below.
			_isScavengeSpeaker = _selectedSpeaker.GetComponent<ScavengeSpawner>() != null;
			
			for (int i = 0; i < _selectedSpeaker.InteractiveBaseData.MapMarks.Count; i++)
			{
				var label = Instantiate(UiMapMarkLabelPrefab, LabelsHolder);
				label.Init(this, _selectedSpeaker, _selectedSpeaker.InteractiveBaseData.MapMarks[i]);

				if (_isScavengeSpeaker)
				{
					label.DeleteButton.gameObject.SetActive(false);
					label.AdditionalButtonInfoText.text = GetButtonInfoScavengeSpawnText(i);
				}
				
				_uiLabels.Add(label);
			}
			
		}
		else if (_pileSpeaker != null)
		{
			for (int i = 0; i < _pileSpeaker.PileBaseData.MapMarks.Count; i++)
			{
				var label = Instantiate(UiMapMarkLabelPrefab, LabelsHolder);
				label.Init(this, _pileSpeaker, _pileSpeaker.PileBaseData.MapMarks[i]);
				_uiLabels.Add(label);
			}
		}
		else if (_textEventSpeaker != null)
		{
			for (int i = 0; i < _textEventSpeaker.TextEventTriggerData.MapMarks.Count; i++)
			{
				var label = Instantiate(UiMapMarkLabelPrefab, LabelsHolder);
				label.Init(this, _textEventSpeaker, _textEventSpeaker.TextEventTriggerData.MapMarks[i]);
				_uiLabels.Add(label);
			}
		}
		
		AddMarkButton.gameObject.SetActive(!_isScavengeSpeaker);
		// Moves the add button after the newly created labels, so it stays at the end of the
		// holder.
		AddMarkButton.transform.SetAsLastSibling();
	}

	/// <summary>
	/// Indexes 0, 1 and 2 get the three state names, and any other index gets an empty text.
	/// </summary>
	private string GetButtonInfoScavengeSpawnText(int index)
	{
		switch (index)
		{
			case 0:
				return "Active";
			case 1:
				return "Selected";
			case 2:
				return "Blocked";
		}

		return string.Empty;
	}

	public void Refresh()
	{
		if (_selectedSpeaker != null)
		{
			Init(_selectedSpeaker);
		}
		else if (_pileSpeaker != null)
		{
			Init(_pileSpeaker);
		}
		else if (_textEventSpeaker != null)
		{
			Init(_textEventSpeaker);
		}
	}

	public void AddMarkClick()
	{
		// The new mark gets a fresh icon-paths object, which its label passes straight to the
		// preview button.
		var markData = new MapMarkData();
		markData.IconPaths = new InteractiveButtonIconPaths();

		if (_selectedSpeaker != null)
		{
			_selectedSpeaker.AddMapMark(markData);
		}
		else if (_pileSpeaker != null)
		{
			_pileSpeaker.AddMapMark(markData);
		}
		else if (_textEventSpeaker != null)
		{
			_textEventSpeaker.AddMapMark(markData);
		}
		
		Refresh();
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
		EditorSTF.EditorCameraGizmoController.UnlockCamera();
		_selectedSpeaker = null;
		_pileSpeaker = null;
		_textEventSpeaker = null;
	}
}
