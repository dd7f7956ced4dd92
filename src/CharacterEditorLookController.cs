/*
 * Drives the character appearance editor. SetSelectedCharacter must run before Init, which reads
 * the selected character's id and gender. Init saves the editor camera pose and moves the camera
 * to the look point. It then spawns one rotating preview per cached equipment prefab and wires its
 * events, opens the UI and re-equips the edited character; BackCameraPosition later restores the
 * pose. Update turns the character's parent by mouse drag or button. Choices in the UI equip parts
 * on the character, and SaveLook writes the chosen part names back into the selected character's
 * slot dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using System;
using Assets.Scripts;

public class CharacterEditorLookController : MonoBehaviour
{
    public UiCharacterLookEdit UiEdit;
    public Transform CameraTransform;
    public Transform PreviewCharTransform;
    public Transform ShowPlace;
    public Transform CameraLookPoint;
    public Transform EqPartsTransform;
    public Transform EqPartsTransform2;

    public CharacterEquipment CharacterToBeEdited;
    public EqPrefabPreview CurrentEqPreviewPart;

    private ModData _modData
    {
        get { return EditorSTF.ModData; }
    }
    private bool _eqPrefabsInstantiated = false;
    private Vector3 _lastCameraPos, _lastMousePosition;
    private Quaternion _lastCameraRotation;
    /// <summary>
    /// Keyed by prefab name, so prefabs that share a name get a single preview.
    /// </summary>
    private Dictionary<string, EqPrefabPreview> InstantiatedEquipmentParts = new Dictionary<string, EqPrefabPreview>();
    public CharacterBaseData SelectedCharacter { get; private set; }
    /// <summary>
    /// Set by RotateByButton and cleared at the end of every Update, so button rotation lasts only
    /// for frames in which it was requested.
    /// </summary>
    private int _buttonRotateDirection = 0;
    public void SetSelectedCharacter(CharacterBaseData selectedCharacter)
    {
        SelectedCharacter = selectedCharacter;
    }
    /// <summary>
    /// The camera pose is stored before it is moved so BackCameraPosition can return to it; calling
    /// Init again before going back would store the look pose instead.
    /// </summary>
    public void Init()
    {


        _lastCameraPos = EditorSTF.EditorCameraGizmoController.Cam1.transform.position;
        _lastCameraRotation = EditorSTF.EditorCameraGizmoController.Cam1.transform.rotation;

        EditorSTF.EditorCameraGizmoController.Cam1.SetPositionAndRotation(CameraLookPoint.position, CameraLookPoint.rotation);
        EditorSTF.UiEditorManager.HideOrShowButtons(false);
        InstantiateEqPrefabs();

        UiEdit.Open(this);
        ResetLook();
        CharacterToBeEdited.Initialized = false;
        CharacterToBeEdited.Initialize(SelectedCharacter.Gender);
        CharacterToBeEdited.Reequip(SelectedCharacter);
        // Selection stays blocked while the look editor is open; Close unblocks it.
        EditorSTF.SelectionBox.IsBlocked = true;
    }
    public void BackCameraPosition()
    {
        EditorSTF.EditorCameraGizmoController.Cam1.SetPositionAndRotation(_lastCameraPos, _lastCameraRotation);
    }
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _lastMousePosition = Input.mousePosition;
        }
        if (SelectedCharacter != null)
        {
            if (Input.GetMouseButton(0) || _buttonRotateDirection != 0)
            {
                Vector3 mouseDelta;
                if (_buttonRotateDirection != 0)
                {
                    // A button press acts as a 300-pixel horizontal drag; with the 0.3 factor
                    // below that turns the character 90 degrees in one frame.
                    mouseDelta = new Vector3(300f * _buttonRotateDirection, 0f, 0f);
                }
                else
                {
                    mouseDelta = Input.mousePosition - _lastMousePosition;
                }
                _lastMousePosition = Input.mousePosition;
                var eqTranform = CharacterToBeEdited.transform.parent;
                // Pitch and roll are zeroed first so rotation only happens around the vertical
                // axis; a 50-pixel drag adds 15 degrees of yaw.
                eqTranform.eulerAngles = new Vector3(0f, eqTranform.eulerAngles.y, 0f);
                eqTranform.eulerAngles += new Vector3(0f, 0.3f * mouseDelta.x, 0f);
            }
        }
        _buttonRotateDirection = 0;
    }
    public void RotateByButton(bool right)
    {
        _buttonRotateDirection = right ? 1 : -1;
    }
    public void Close()
    {
        UiEdit.Close();
        EditorSTF.SelectionBox.IsBlocked = false;
    }
    /// <summary>
    /// Runs once per controller. Previews are spaced along the line from EqPartsTransform toward
    /// EqPartsTransform2 by index over count: with 4 prefabs, index 2 sits halfway and the last
    /// stops at three quarters. Null cache entries are logged and skipped but keep their spacing
    /// slot.
    /// </summary>
    private void InstantiateEqPrefabs()
    {
        if (!_eqPrefabsInstantiated)
        {
            var diffBetweenSpawnpoints = EqPartsTransform2.position - EqPartsTransform.position;

            for (int i = 0; i < StaticTagFinder.EquipmentCache.PrefabsAsEq.Count; i++)
            {
                var eqPartPrefab = StaticTagFinder.EquipmentCache.PrefabsAsEq[i];
                if (eqPartPrefab == null)
                {
                    Debug.LogErrorFormat("There is null in eqcache at index {0}", i);
                    continue;
                }

                if (!InstantiatedEquipmentParts.ContainsKey(eqPartPrefab.name))
                {
                    var preview = Instantiate(eqPartPrefab, EqPartsTransform.position + diffBetweenSpawnpoints * i / StaticTagFinder.EquipmentCache.PrefabsAsEq.Count, Quaternion.identity);
                    preview.name = eqPartPrefab.name;
                    var eqpartPrefab = preview.gameObject.AddComponent<EqPrefabPreview>();
                    eqpartPrefab.Init(preview);
                    eqpartPrefab.OnEqPartSelected += SelectEqPart;
                    eqpartPrefab.OnEqPartUnequiped += UnequipEqPart;
                    eqpartPrefab.OnEqPartPreviewed += ShowPreviewEqPart;
                    InstantiatedEquipmentParts.Add(eqPartPrefab.name, eqpartPrefab);
                }
            }
            _eqPrefabsInstantiated = true;
        }
    }
    /// <summary>
    /// Clones the first database character as a template, gives it the lowest free id and
    /// placeholder name and biography, and adds it to the mod. It then creates the scene character;
    /// the speaker is set up only if that returns an object, but the data is returned either way.
    /// </summary>
    public CharacterBaseData CreateNewCharacter()
    {
        var instantiatedData = new CharacterBaseData(StaticTagFinder.CharactersDatabase.Characters[0]);
        instantiatedData.Id = GetNextUniqueIdForCharacter();
        instantiatedData.Biography = "Character biography";
        instantiatedData.Name = "new name";
        var newCharData = new CharacterData(instantiatedData, StaticTagFinder.CharactersDatabase);
        _modData.CharactersData.Add(instantiatedData);

        var gameChar = StaticTagFinder.CharactersManager.EditorCreateCharacter(newCharData);

        if (gameChar != null)
        {
            EditorSTF.MainController.ObjectsEditorController.InitCharacterSpeaker(gameChar, instantiatedData);
        }

        return instantiatedData;
    }
    /// <summary>
    /// After sorting ids ascending, the first position whose id exceeds its index is a gap: ids 0,
    /// 1, 3 give 2, while ids 0, 1, 2 give 3.
    /// </summary>
    private uint GetNextUniqueIdForCharacter()
    {
        var sortListById = new List<CharacterBaseData>(_modData.CharactersData);
        sortListById.Sort(delegate (CharacterBaseData x, CharacterBaseData y)
        {
            return (int)(x.Id - y.Id);
        });
        for (int i = 0; i < sortListById.Count; i++)
        {
            var currentData = sortListById[i];
            if (currentData.Id > i)
            {
                return (uint)i;
            }
        }
        return (uint)sortListById.Count;
    }
    private void ShowPreviewEqPart(EqPrefabPreview eqPreviewPart)
    {
        CurrentEqPreviewPart = eqPreviewPart;

    }
    private void UnequipEqPart(EqPrefabPreview eqPreviewPart)
    {
        CurrentEqPreviewPart = null;
        CharacterToBeEdited.UnEquip(eqPreviewPart.EqPart.ItemSlot);
    }
    /// <summary>
    /// ShowPreviewEqPart sets CurrentEqPreviewPart to the given part, so the part's own slot is
    /// cleared first. Picking hair also removes the helmet, and picking a Null-slot part also
    /// removes hair, before the new part is equipped.
    /// </summary>
    private void SelectEqPart(EqPrefabPreview eqPreviewPart)
    {
        ShowPreviewEqPart(eqPreviewPart);
        CharacterToBeEdited.UnEquip(CurrentEqPreviewPart.EqPart.ItemSlot);
        if (eqPreviewPart.EqPart.ItemSlot == Slot.Hairs)
        {
            CharacterToBeEdited.UnEquip(Slot.Helmet);
        }
        else if (eqPreviewPart.EqPart.ItemSlot == Slot.Null)
        {
            CharacterToBeEdited.UnEquip(Slot.Hairs);
        }
        CharacterToBeEdited.Equip(CurrentEqPreviewPart.EqPartName, Assets.Scripts.RaceEnum.Race.None);
    }
    /// <summary>
    /// Builds one UI slot's choices for a gender. The Null slot takes head-type parts in the Null
    /// slot plus all hair parts, while other slots take every part in that slot. A leading null
    /// entry, shown as no part, is added only when some matching part is not head type.
    /// </summary>
    public EqPrefabPreview[] GetEqPreviewForSlot(Slot slot, Gender gender)
    {
        var list = new List<EqPrefabPreview>();
        bool hasEmpty = false;
        foreach (var nameEqTuple in InstantiatedEquipmentParts)
        {
            if ((nameEqTuple.Value.EqPart.ItemSlot == slot && (slot != Slot.Null || nameEqTuple.Value.EqPart.EquipmentType == GV.EquipmentType.Head))
                || (slot == Slot.Null && nameEqTuple.Value.EqPart.ItemSlot == Slot.Hairs))
            {
                if (gender == nameEqTuple.Value.EqPart.Gender)
                {
                    list.Add(nameEqTuple.Value);
                    if (nameEqTuple.Value.EqPart.EquipmentType != GV.EquipmentType.Head)
                    {
                        hasEmpty = true;
                    }
                }
            }
        }
        if (hasEmpty)
        {
            list.Insert(0, null);
        }
        return list.ToArray();
    }
    /// <summary>
    /// Wraps from the last character to the first; if SelectedCharacter is not in the list, IndexOf
    /// gives -1 and selection lands on index 0.
    /// </summary>
    public void SelectNextCharacter()
    {
        var charaters = _modData.CharactersData;
        int index = charaters.IndexOf(SelectedCharacter);
        if (index + 1 > charaters.Count - 1)
        {
            index = 0;
        }
        else index++;
        SelectedCharacter = charaters[index];
        Refresh();
    }
    /// <summary>
    /// Wraps from the first character to the last; a selection not in the list also lands on the
    /// last.
    /// </summary>
    public void SelectPreviousCharacter()
    {
        var charaters = _modData.CharactersData;
        var index = charaters.IndexOf(SelectedCharacter);
        if (index - 1 < 0)
        {
            index = charaters.Count - 1;
        }
        else index--;
        SelectedCharacter = charaters[index];
        Refresh();
    }
    /// <summary>
    /// Strips all equipment, re-applies visible equipment from the selection manager's data for
    /// this character id, or logs a warning if none is found, then resyncs the UI rows.
    /// </summary>
    public void ResetLook()
    {
        CharacterToBeEdited.UnequipAll();
        var characterDataSelectionManager = StaticTagFinder.CharactersSelectionManager.GetCharacterData(SelectedCharacter.Id);

        if (characterDataSelectionManager != null)
        {
            CharacterToBeEdited.InitVisibleEquipment(characterDataSelectionManager);
        }
        else
        {
            Debug.LogWarning("Can't find selected character data");
        }
        Refresh();
    }
    /// <summary>
    /// Only slots already present in EqNames are rewritten, each to the chosen part's prefab name
    /// or an empty string when the UI shows none. Values are collected into newEqData first so the
    /// dictionary is not modified while it is enumerated.
    /// </summary>
    public void SaveLook()
    {
        var selectedPartsInUi = UiEdit.GetSelectedEqParts(); 
        var originalData = SelectedCharacter.EqNames;
        SelectedCharacter.ClearEqDict();

        var newEqData = new Dictionary<Slot, string>();

        foreach (var nameEqTuple in originalData)
        {
            // If several selected parts share a slot, Find takes the first.
            var look = selectedPartsInUi.Find(a => a.EqPart.ItemSlot == nameEqTuple.Key);
            newEqData.Add(nameEqTuple.Key, look != null ? look.EqPart.name : string.Empty);
        }

        foreach (var equipData in newEqData)
        {
            originalData[equipData.Key] = equipData.Value;
        }
        Debug.LogWarning("Look data saved for " + SelectedCharacter.Name);
    }
    private void Refresh()
    {
        UiEdit.RefreshForCurrentCharacter(SelectedCharacter);
    }
}
