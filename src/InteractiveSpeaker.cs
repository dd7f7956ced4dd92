/*
 * Editor speaker for interactive objects, covering both interactive buildings and small
 * interactives; the Type field chooses the branch for naming, copying, button setup and district
 * rules. Transform edits are written into InteractiveBaseData, and a position change also asks the
 * properties panel to refresh its pile label. Map marks are kept in step with ShowMapMark trigger
 * effects: adding a mark appends an effect that points at it, and removing one deletes that
 * effect, adjusts MapMarkIndex and renumbers the rest. Layer membership is a bit mask that may
 * never become empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractiveSpeaker : ObjectSpeaker
{
    public InteractiveBaseData InteractiveBaseData;
    /// <summary>
    /// Palette category of a small interactive, checked against the palette's category lists for
    /// district and palette matching.
    /// </summary>
    public SmallInteractivePaletteType SmallInteractivePalleteType;

    public override string GetNameToDisplay()
    {
        if (Type == SpeakerType.InteractiveBuilding)
        {
            // Buildings are named from the IO database entry for their Id, translated. The lookup
            // result is dereferenced, so the Id must exist there.
            return $"[{InteractiveBaseData.Id}] {LanguageManager.Translate(StaticTagFinder.IODatabase.GetBuildingData(InteractiveBaseData.Id).Name)}";
        }
        if (Type == SpeakerType.SmallInteractive)
        {
            
            // Scavenge spawners show their ObjectID after the object name, giving "[Id] name
            // ObjectID".
            ScavengeSpawnerData scavengeData = InteractiveBaseData as ScavengeSpawnerData;
            if(scavengeData != null)
            {
                return $"[{InteractiveBaseData.Id}] {this.gameObject.name} {scavengeData.ObjectID}";
            }            
            return $"[{InteractiveBaseData.Id}] {this.gameObject.name}";
        }
        return this.gameObject.name;
    }

    protected override void UpdateData(Quaternion quaternion)
    {
        InteractiveBaseData.Rotation = quaternion.ToSiegeQuatenion();
    }

    protected override void UpdateData(Vector3 position)
    {
        InteractiveBaseData.Position = position.ToSiegeVector3();
        EditorSTF.UiEditorManager.UiPropertiesPanel.TryRefreshPileLabelOnDistrictChanged();
    }

    protected override void UpdateScale(Vector3 scale)
    {
        InteractiveBaseData.Scale = scale.ToSiegeVector3();
    }

    public override void CopyAndSpawnObject()
    {
        if (Type == SpeakerType.InteractiveBuilding)
        {
            InteractiveBaseData copiedData = new InteractiveBaseData(InteractiveBaseData);
            EditorSTF.UiEditorManager.UiEditorObjectsPalette.TryAddBuilding(new InteractiveBaseData(InteractiveBaseData));
        }
        else
        {
            InteractiveBaseData copiedData;
            // Each branch builds the copy with the constructor of the data's runtime subtype, so
            // the copy keeps that type. Any other data falls back to a plain InteractiveBaseData
            // copy.
            if (InteractiveBaseData is CorpsePileData corpsePileData)
            {
                copiedData = new CorpsePileData(InteractiveBaseData);
            }
            else if (InteractiveBaseData is DemolishBaseData demolishData)
            {
                copiedData = new DemolishBaseData(InteractiveBaseData);
            }
            else if (InteractiveBaseData is HangmanData hangmanData)
            {
                copiedData = new HangmanData(InteractiveBaseData);
            }
            else if (InteractiveBaseData is BastionBoxData bastionBoxData)
            {
                copiedData = new BastionBoxData(InteractiveBaseData);
            }
            else if (InteractiveBaseData is VegetableData vegetableData)
            {
                copiedData = new VegetableData(InteractiveBaseData);
            }
            else if (InteractiveBaseData is ScavengeSpawnerData scavengeData)
            {
                copiedData = new ScavengeSpawnerData(InteractiveBaseData);
            }
            else if (InteractiveBaseData is DestinationObjectData destinationData)
            {
                copiedData = new DestinationObjectData(InteractiveBaseData);
            }
            else if (InteractiveBaseData is ChangeItemObjectData changeItemData)
            {
                copiedData = new ChangeItemObjectData(InteractiveBaseData);
            }
            else
            {
                copiedData = new InteractiveBaseData(InteractiveBaseData);
            }

            EditorSTF.UiEditorManager.UiEditorObjectsPalette.TryAddSmallInteractive(copiedData);
        }
    }


    public override void OnObjectSelected()
    {
        base.OnObjectSelected();
    }

    public override void OnObjectUnselected()
    {
        base.OnObjectUnselected();
    }

    public override void Delete()
    {
        base.Delete();
        EditorSTF.MainController.ObjectsEditorController.RemoveInteractiveBuilding(this);
    }

    public override UiObjectEditorButton InitButton(UiObjectEditorButton uiButtonPrefab)
    {
        // The button is created under the game view button holder and bound to this speaker before
        // its sprites are set.
        Button = UnityEngine.Object.Instantiate(uiButtonPrefab, EditorSTF.UiEditorManager.GameViewButtonsHolder);
        Button.Init(this);
        if (Type == SpeakerType.InteractiveBuilding)
        {
            BuildingBaseData buildingBaseData = StaticTagFinder.IODatabase.GetBuildingData(InteractiveBaseData.Id);
            // Buildings take their icon paths from the first component of their database entry. If
            // the entry is missing or has no components, no sprites are set here.
            if(buildingBaseData != null && buildingBaseData.Components.Count > 0)
            {
                BuildingComponentDataBase componentData = buildingBaseData.Components[0];
                IODatabase ioDatabase = StaticTagFinder.IODatabase;
                InteractiveButtonIconPaths iconPaths = new InteractiveButtonIconPaths()
                {
                    IconDefaultPath = componentData.IconDefaultPath,
                    IconHighlightedPath = componentData.IconHighlightedPath,
                    IconPressedPath = componentData.IconPressedPath,
                    BackgroundPath = componentData.BackgroundDefaultPath
                };

                Button.SetButtonSprites(iconPaths, null, null);
            }
        }
        else if (Type == SpeakerType.SmallInteractive)
        {
            // Small interactives look up their icon paths by Id. The entry must exist, because its
            // ButtonIconPaths is read without a check.
            SmallInteractiveEditorObject speakerEditorData = StaticTagFinder.IODatabase.SmallInteractives.Find(x => x.Id == InteractiveBaseData.Id);
            Button.SetButtonSprites(speakerEditorData.ButtonIconPaths, null, null);
        }

        // Colors the button according to ShowButtonAtStart.
        SetButtonColor();

        return Button;
    }

    public override List<District> GetAvailableDistricts()
    {
        if (Type == SpeakerType.InteractiveBuilding)
        {
            // Buildings are confined to the Castle district.
            return new List<District>() { District.Castle };
        }
        // If the palette type for Type has an entry in the category dictionary, and this object's
        // palette type is in the ScavengeObjects list, then CastleObjects gets only Castle and
        // other types get every base district except Castle and None. All other cases return the
        // full base list.
        PaletteObjectType type = EditorSTF.ObjectSelector.GetPaletteType(Type);
        if (EditorSTF.UiEditorManager.UiEditorObjectsPalette.DictionaryForMultipleCategories.ContainsKey(type))
        {
            List<SmallInteractivePaletteType> smallInteractivePaletteTypes = EditorSTF.UiEditorManager.UiEditorObjectsPalette.DictionaryForMultipleCategories[PaletteObjectType.ScavengeObjects];
            if (smallInteractivePaletteTypes.Contains(SmallInteractivePalleteType))
            {
                if(type == PaletteObjectType.CastleObjects)
                {
                    return new List<District>() { District.Castle };
                }
                List<District> tmp = base.GetAvailableDistricts();
                tmp.Remove(District.Castle);
                tmp.Remove(District.None);
                return tmp;
            }
        }

        return base.GetAvailableDistricts();
    }

    public override void OnDataChangedForButtonStartActiveState()
    {
        base.OnDataChangedForButtonStartActiveState();
        // Button is null until InitButton has created it.
        if (Button != null)
            SetButtonColor();

    }

    private void SetButtonColor()
    {
        // Uses the default color when the button is shown at start, otherwise the
        // not-active-on-start color. Button must already be set.
        if (InteractiveBaseData.ShowButtonAtStart)
            Button.SetButtonDefaultColor();
        else
            Button.SetButtonNotActiveOnStartColor();
    }

    public override SiegeVector3 GetPosition()
    {
        return InteractiveBaseData.Position;
    }

    public override SiegeQuaternion GetRotation()
    {
        return InteractiveBaseData.Rotation;
    }

    public override bool IsMatchingCurrentPalette()
    {
        // Matches only when the current palette has a category list that contains this object's
        // palette type. Palettes without a list never match.
        PaletteObjectType currentPalette = EditorSTF.UiEditorManager.UiEditorObjectsPalette.CurrentPalette;
		Dictionary<PaletteObjectType, List<SmallInteractivePaletteType>> dict = EditorSTF.UiEditorManager.UiEditorObjectsPalette.DictionaryForMultipleCategories;
		if (dict.ContainsKey(currentPalette))
        {
            return dict[currentPalette].Contains(SmallInteractivePalleteType);
        }
        return false;
    }

    public override void RemoveMapMarkData(MapMarkData mapMarkData)
    {
        base.RemoveMapMarkData(mapMarkData);
        // The position is read before removal so that MapMarkIndex and the effect indices can be
        // adjusted. Removing the selected mark sets MapMarkIndex to -1, and removing an earlier
        // mark shifts it down by one. Example: with marks A, B, C and MapMarkIndex 2, removing A
        // (position 0) makes it 1, which still points at C.
        int position = InteractiveBaseData.MapMarks.IndexOf(mapMarkData);
        if (position == InteractiveBaseData.MapMarkIndex)
        {
            InteractiveBaseData.MapMarkIndex = -1;
        }
        else if (position >= 0 && position < InteractiveBaseData.MapMarkIndex)
        {
            InteractiveBaseData.MapMarkIndex--;
        }
        InteractiveBaseData.MapMarks.Remove(mapMarkData);

        // Drops the ShowMapMark effect whose Index equals the removed mark's old position.
        TriggerElement element = InteractiveBaseData.TriggerEffects.Find(x => x.TriggerEfectType == TriggerEffectType.ShowMapMark && x.Index == position);
        InteractiveBaseData.TriggerEffects.Remove(element);

        // Renumbers the remaining ShowMapMark effects 0, 1, 2… in list order, which matches the
        // shortened MapMarks list as long as the effects are in mark order, as AddMapMark appends
        // them. Example: of the effects for marks 0, 1 and 2, the one for 1 is removed, and the
        // others become 0 and 1.
        int index = 0;
        for(int i = 0; i < InteractiveBaseData.TriggerEffects.Count; i++)
        {
            TriggerElement effect = InteractiveBaseData.TriggerEffects[i];
            if(effect.TriggerEfectType == TriggerEffectType.ShowMapMark)
            {
                effect.Index = index;
                index++;
            }
        }
    }

    public override void AddMapMark(MapMarkData mapMarkData)
    {
        base.AddMapMark(mapMarkData);
        InteractiveBaseData.MapMarks.Add(mapMarkData);
        // The new effect points at the mark just appended (Count - 1).
        TriggerElement effect = new TriggerElement()
        {
            Index = InteractiveBaseData.MapMarks.Count - 1,
            TriggerEfectType = TriggerEffectType.ShowMapMark,
        };

        List<TodoRequirement> requirements = InteractiveBaseData.TriggerEffects[0].ActivationRequirements;

        effect.ActivationRequirements = new List<TodoRequirement>();
        for (int i = 0; i < requirements.Count; i++)
        {
            effect.ActivationRequirements.Add(new TodoRequirement(requirements[i]));
        }

        InteractiveBaseData.TriggerEffects.Add(effect);
    }

    public void Init(InteractiveBaseData interactiveData)
    {
        // The object starts with the selector's default highlight color.
        SetHighlight(true, EditorSTF.ObjectSelector.DefaultHighlightColor);
        InteractiveBaseData = interactiveData;
        ObjectBaseData = null;
        SetChildrenNonStatic();
    }

    public override List<MapMarkData> GetMapMarks()
    {
        return InteractiveBaseData.MapMarks;
    }

    public override int SetLayer(int layerIndex, bool state)
    {
        // Bit layerIndex is set or cleared, and a result of 0 is reverted with an error sound so
        // the object stays on at least one layer. Example: mask 0b0011 with layer 3 set gives
        // 0b1011.
        int lastLayerMask = InteractiveBaseData.LayerMask;
        if (state)
        {
            InteractiveBaseData.LayerMask |= 1 << layerIndex;
        }
        else
        {
            InteractiveBaseData.LayerMask &= ~(1 << layerIndex);
        }

        if (InteractiveBaseData.LayerMask == 0)
        {
            StaticTagFinder.AudioController.PlayErrorSound();
            InteractiveBaseData.LayerMask = lastLayerMask;
        }

        RefreshDisabledByLayerMaskState();

        return InteractiveBaseData != null ? InteractiveBaseData.LayerMask : 31;
    }

    public override bool IsOnLayer(int layerIndex)
    {
        return (InteractiveBaseData.LayerMask & 1 << layerIndex) != 0;
    }
}
