/*
 * Lists the mod's NPC records as label items, lets the user select, add and delete them, and edits
 * the selected NPC's fields and gender. Every change ends in Init, which rebuilds all labels from
 * the NPC list and restores the highlight by matching each label's data to _selectedNPC by
 * reference, then refreshes the edit panel. The field editors are generated once, for the first
 * selected NPC, and afterwards only re-bound to whichever NPC is selected. Name edits are copied
 * onto placed NPC entries with the same Id, and deleting an NPC also deletes matching NPC speakers
 * in the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiNPCsEditorTab : UiCharactersEditorTab
{
	public Transform NPCLabelsHolder;
	public Transform NameHolder;
	public GameObject MainPanel;
	public UiNpcLabelItem UiNpcLabelItemPrefab;
	public Toggle MaleToggle;
	public Toggle FemaleToggle;
	private List<CharacterBaseData> _npcsDbData { get { return EditorSTF.ModData.NpcsData; } }
	private List<UiNpcLabelItem> _uiNPCLabeles = new List<UiNpcLabelItem>();
	private CharacterBaseData _selectedNPC;
	private UiValueEditorEdit[] _uiCharacterInfos;

	public override void Init()
	{
		base.Init();
		// The list is created here because the _npcsDbData property reads it directly and the loop
		// below would fail on null.
		if (EditorSTF.ModData.NpcsData == null)
			EditorSTF.ModData.NpcsData = new List<CharacterBaseData>();
		
		// Old labels are destroyed and replaced on every call, so a label reference taken before
		// Init is stale afterwards.
		for (int i = 0; i < _uiNPCLabeles.Count; i++)
			Destroy(_uiNPCLabeles[i].gameObject);
		_uiNPCLabeles.Clear();
		for (int i = 0; i < _npcsDbData.Count; i++)
		{
			var uiLabel = Instantiate(UiNpcLabelItemPrefab, NPCLabelsHolder);
			uiLabel.Init(_npcsDbData[i], this);
			_uiNPCLabeles.Add(uiLabel);
		}
		// With no NPC selected, Find returns null and SelectLabel only clears all highlights.
		SelectLabel(_uiNPCLabeles.Find(x => x.NPCBaseData == _selectedNPC));
		RefreshSelectedNPCData();
	}
	
	private void RefreshSelectedNPCData()
	{
		MainPanel.SetActive(_selectedNPC != null);
		if (_selectedNPC != null)
		{
			// Editors are built once; later selections reuse them through UpdateValueEditorEdits.
			if(_uiCharacterInfos == null)
				_uiCharacterInfos = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_selectedNPC, NameHolder, OnNameEdit, null, ValueEditorEditType.Characters, "NPC");
			else
				EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_selectedNPC, _uiCharacterInfos, "NPC");
			
			// Listeners are removed before setting isOn so the programmatic toggle doesn't run
			// UpdateMaleGender or UpdateFemaleGender and write back into the data.
			MaleToggle.onValueChanged.RemoveAllListeners();
			FemaleToggle.onValueChanged.RemoveAllListeners();
			
			if (_selectedNPC.Gender == Gender.Male)
				MaleToggle.isOn = true;
			else
				FemaleToggle.isOn = true;
			
			MaleToggle.onValueChanged.AddListener(UpdateMaleGender);
			FemaleToggle.onValueChanged.AddListener(UpdateFemaleGender);
		}
	}
	
	private void OnNameEdit()
	{
		var uiNPCLabel = _uiNPCLabeles.Find(x => x.NPCBaseData == _selectedNPC);
		if (uiNPCLabel != null)
			uiNPCLabel.RefreshName();
		// Placed NPCs keep their own copy of the name, matched to the record by Id.
		for (int i = 0; i < EditorSTF.ModData.InteractivesModule.PlacedNPCsData.Count; i++)
		{
			var npc = EditorSTF.ModData.InteractivesModule.PlacedNPCsData[i];
			if(_selectedNPC != null && npc.Id == _selectedNPC.Id)
				npc.Name = _selectedNPC.Name;
		}
	}
			
	private void UpdateMaleGender(bool isChecked)
	{
		if (isChecked && _selectedNPC.Gender != Gender.Male)
			_selectedNPC.Gender = Gender.Male;

	}

	private void UpdateFemaleGender(bool isChecked)
	{
		if (isChecked && _selectedNPC.Gender != Gender.Female)
			_selectedNPC.Gender = Gender.Female;
	}
	
	public void AddNewNpcClick()
	{
		// Starts from a copy of the first character record, so CharactersData needs at least one
		// entry.
		var newContainerData = new CharacterBaseData(EditorSTF.ModData.CharactersData[0]);
		newContainerData.TriggerEffects.Clear();
		newContainerData.Name = "new NPC";
		newContainerData.IsNPC = true;
		newContainerData.Id = GetNextUniqueIdForCharacter();
		newContainerData.TryInitTriggerEffects();
		_npcsDbData.Add(newContainerData);
		Init();
	}

	public void SelectNPC(CharacterBaseData npcData, UiNpcLabelItem uiLabel)
	{
		_selectedNPC = npcData;
		SelectLabel(uiLabel);
		Init();
	}
	
	private uint GetNextUniqueIdForCharacter() 
	//If tere are no holes in used ids, holes will never appear, because ids will be assigned incrementally
	{
		// Only NPC ids are considered. Example: ids 0, 1, 3 sort in that order, and at index 2 the
		// id 3 is greater, so 2 is returned; ids 0, 1, 2 leave no gap and give 3; an empty list
		// gives 0.
		var sortedList = new List<CharacterBaseData>(_npcsDbData);
		sortedList.Sort((x, y) => (int)x.Id - (int)y.Id);

		for (int i = 0; i < sortedList.Count; i++)
		{
			var nextData = sortedList[i];
			if (nextData.Id > i)
				return (uint) i;
		}
		return (uint) sortedList.Count;
	}
	
	private void SelectLabel(UiNpcLabelItem uiLabel)
	{
		for (int i = 0; i < _uiNPCLabeles.Count; i++)
		{
			_uiNPCLabeles[i].SetSelectedColor(false);
		}
		
		if (uiLabel != null)
			uiLabel.SetSelectedColor(true);
	}
	
	public void DeleteSelectedNpcClick()
	{
		DeleteNPC(_selectedNPC);
	}

	public void EditLookClick()
	{
		Debug.Log("Not implemented yet");
	}
	
	public void DeleteNPC(CharacterBaseData npcData)
	{
		_npcsDbData.Remove(npcData);
		
		var speakers = EditorSTF.MainController.ObjectsEditorController.GetNPCSpeakers();
		// Walked from the end so the loop stays valid if Delete removes the speaker from this
		// list.
		for (int i = speakers.Count - 1; i >= 0; i--)
		{
			var speaker = speakers[i];
			// With null npcData, as from DeleteSelectedNpcClick with nothing selected, no speaker
			// is deleted and Init still runs.
			if(npcData != null && speaker.Data.IsNPC && speaker.Data.Id == npcData.Id)
				speaker.Delete();
		}
		if (_selectedNPC == npcData)
			_selectedNPC = null;

		Init();
	}
}
