/*
 * Represents one configurable condition on a node, with settings for many kinds of requirement;
 * only the fields that match RequirementType are read. IsRequirementMet switches on
 * RequirementType and either runs a private check here or asks a manager reached through
 * StaticTagFinder. Any kind without a case counts as met. RequirementIsSelected is the follow-up
 * once the requirement has been chosen: it may consume the listed items or arrows. The copy
 * constructor rebuilds every nested list, and the type constructor seeds default data for a few
 * kinds.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Serializable so the public fields, including the nested lists, can be stored and edited as data.
/// </summary>
[System.Serializable]
public class NodeRequirement
{
    /// <summary>
    /// Selects which of the fields below are read; for example, ItemOwned reads
    /// RequirementInventoryType, RelationshipOfOrder, NeededResources and DeleteNeededResources.
    /// </summary>
    public NodeRequirementType RequirementType;
    public RequirementInventoryType RequirementInventoryType;
    public List<CharacterStatusData> CharacterStatuses = new List<CharacterStatusData>();
    /// <summary>
    /// Comparison mode shared by several kinds: item ownership, building damage and day of
    /// gameplay; when items are removed, Any means one item per listed id rather than the whole
    /// list.
    /// </summary>
    public RelationshipOfOrder RelationshipOfOrder;
    public List<ItemInfo> NeededResources = new List<ItemInfo>();
    public bool IsAnyOfListedResourcesOk;
    public bool DeleteNeededResources;
    /// <summary>
    /// Compared through RelationshipOfOrder against the damage of the building identified by
    /// BuildingId.
    /// </summary>
    public float BuildingDamagePercent;
    public int BuildingId;
    public int PileUnlockId;
    /// <summary>
    /// Used both as the Ammo amount the character must carry and as the number of arrows removed
    /// when DestroyArrows is set.
    /// </summary>
    [SiegeEditorRange(1, 999)]
    public int NeededArrows = 0;
    public bool DestroyArrows;
    public List<CharacterBehaviourType> CharacterTypes = new List<CharacterBehaviourType>();
    /// <summary>
    /// Character ids matched against Character.Id for SpecialCharacter, and passed as a whole to
    /// the roster check.
    /// </summary>
    public List<uint> SpecialCharacters = new List<uint>();
    public bool NeedAnyComponent = true;
    public List<ItemComponentInfo> ItemComponentInfos = new List<ItemComponentInfo>();
    public bool IsBastionBox;
    /// <summary>
    /// Task ids for TaskCompleted and TaskActive; the same list is also handed to the Layer check.
    /// </summary>
    public List<int> OtherTasks = new List<int>();
    /// <summary>
    /// Day number for DayOfGameplay; also passed, together with Condition, to the battle-finished
    /// check.
    /// </summary>
    public int Value;
    public List<NodeObjectTriggerData> NodeTriggersData = new List<NodeObjectTriggerData>();
    public BastionRequirementData BastionRequirementData = new BastionRequirementData();
    public bool Condition;

    public NodeRequirement() { }

    /// <summary>
    /// Makes an independent copy: each list is a new list, and elements of the data classes are
    /// rebuilt through their own copy constructors, so adding to or removing from the copy's lists
    /// leaves modelData's lists unchanged.
    /// </summary>
    public NodeRequirement(NodeRequirement modelData)
    {
        this.RequirementType = modelData.RequirementType;
        this.RequirementInventoryType = modelData.RequirementInventoryType;
        this.RelationshipOfOrder = modelData.RelationshipOfOrder;

        this.CharacterStatuses = new List<CharacterStatusData>();
        for (int i = 0; i < modelData.CharacterStatuses.Count; ++i)
            this.CharacterStatuses.Add(new CharacterStatusData(modelData.CharacterStatuses[i]));

        List<ItemInfo> condensedItems = new List<ItemInfo>();
        for (int i = 0; i < modelData.NeededResources.Count; ++i)
            condensedItems.Add(new ItemInfo(modelData.NeededResources[i]));

        this.NeededResources = condensedItems;

        this.IsAnyOfListedResourcesOk = modelData.IsAnyOfListedResourcesOk;
        this.DeleteNeededResources = modelData.DeleteNeededResources;
        this.BuildingDamagePercent = modelData.BuildingDamagePercent;
        this.BuildingId = modelData.BuildingId;

        this.PileUnlockId = modelData.PileUnlockId;
        this.NeededArrows = modelData.NeededArrows;
        this.DestroyArrows = modelData.DestroyArrows;

        this.IsBastionBox = modelData.IsBastionBox;
        this.Value = modelData.Value;

        this.CharacterTypes = new List<CharacterBehaviourType>(modelData.CharacterTypes);
        this.SpecialCharacters = new List<uint>(modelData.SpecialCharacters);

        List<ItemComponentInfo> condensedItemComponentInfos = new List<ItemComponentInfo>();
        for (int i = 0; i < modelData.ItemComponentInfos.Count; ++i)
            condensedItemComponentInfos.Add(new ItemComponentInfo(modelData.ItemComponentInfos[i]));

        this.ItemComponentInfos = condensedItemComponentInfos;

        this.OtherTasks = new List<int>(modelData.OtherTasks);

        this.NodeTriggersData = new List<NodeObjectTriggerData>();
        for (int i = 0; i < modelData.NodeTriggersData.Count; ++i)
            this.NodeTriggersData.Add(new NodeObjectTriggerData(modelData.NodeTriggersData[i]));

        // The bastion data is copied first, then its type is set again from RequirementType so its
        // kind matches this requirement's kind.
        this.BastionRequirementData = new BastionRequirementData(modelData.BastionRequirementData);
        this.BastionRequirementData.SetType(modelData.RequirementType);

        this.Condition = modelData.Condition;
    }

    /// <summary>
    /// Seeds starting data for the kinds that need it; every other kind keeps the field
    /// initialisers.
    /// </summary>
    public NodeRequirement(NodeRequirementType nodeRequirementType)
    {
        RequirementType = nodeRequirementType;

        switch (nodeRequirementType)
        {
            case NodeRequirementType.BowAndArrows:
                // Starts at 1 to match the editor range of 1 to 999; the field's default of 0
                // would ask for no ammo.
                this.NeededArrows = 1;
                break;

            case NodeRequirementType.CharacterStatus:
                this.CharacterStatuses = new List<CharacterStatusData>();
                // Default status: the active character's Hunger must be lower than 20.
                CharacterStatusData charDat = new CharacterStatusData();

                charDat.ActiveCharacter = true;
                Statistic s = new Statistic();
                s.Name = BaseStats.Hunger;
                s.Quantity = 20;
                s.RelationshipOfOrder = RelationshipOfOrder.LowerThan;
                charDat.Statistics.Add(s);
                this.CharacterStatuses.Add(charDat);
                break;

            case NodeRequirementType.CharacterDeath:
                this.CharacterStatuses = new List<CharacterStatusData>();
                // A single status that targets the active character; CheckCharcterDeathRequirement
                // reads only this first entry.
                CharacterStatusData charDeathDat = new CharacterStatusData();

                charDeathDat.ActiveCharacter = true;
                this.CharacterStatuses.Add(charDeathDat);
                break;

            case NodeRequirementType.BastionStrength:
            case NodeRequirementType.BastionSoldiers:
            case NodeRequirementType.BastionFortifications:
            case NodeRequirementType.BastionArmament:
            case NodeRequirementType.BastionApprovisation:
            case NodeRequirementType.BastionMorale:
                // Tags the bastion data with the chosen stat so BastionStatusChecker knows which
                // value to compare.
                this.BastionRequirementData.SetType(nodeRequirementType);
                break;
        }
    }

    /// <summary>
    /// The character may be null for some kinds: MeleeWeapon, CharacterStatus and CharacterDeath
    /// return false in that case rather than dereferencing it.
    /// </summary>
    public bool IsRequirementMet(Character character)
    {
        switch (RequirementType)
        {
            // Any kind without its own case is treated as already satisfied.
            default:
                return true;

            case NodeRequirementType.ItemOwned:
                // The inventory checked is chosen by RequirementInventoryType; no task is passed
                // with the check.
                Inventory inv = StaticTagFinder.InventoryManager.GetInventoryBasedOnRequirementType(this.RequirementInventoryType);

                return StaticTagFinder.TodoManager.CheckItemOwnedRequirement(inv, this.RequirementInventoryType, this.RelationshipOfOrder, this.NeededResources, task: null);

            case NodeRequirementType.BuildingBuilt:
                return CheckBuildingBuiltRequirement();

            case NodeRequirementType.BuildingDamage:
                return CheckBuildingDamageRequirement();

            case NodeRequirementType.MeleeWeapon:
                return character != null && character.Equipment.HaveMeleeWeapon();

            case NodeRequirementType.BowAndArrows:
                return DoCharacterHaveBowAndArrows(character);

            case NodeRequirementType.CharacterType:
                return CharacterTypes.Contains(character.BehaviourType);

            case NodeRequirementType.SpecialCharacter:
                return SpecialCharacters.Contains(character.Id);

            case NodeRequirementType.PileCollected:
                // Met once no pile with PileUnlockId is left, meaning the pile has been collected.
                return !StaticTagFinder.InteractiveObjectManager.PileWithIdExists(PileUnlockId);

            case NodeRequirementType.CharacterStatus:
                return CheckCharacterStatusRequirement(character);

            case NodeRequirementType.CharacterDeath:
                return CheckCharcterDeathRequirement(character);

            case NodeRequirementType.TextEvent:
                return StaticTagFinder.TodoManager.CheckTextEventRequirement(this.NodeTriggersData);

            case NodeRequirementType.TaskCompleted:
                 return StaticTagFinder.TodoManager.CheckCompletedTasksRequirement(OtherTasks);

            case NodeRequirementType.TaskActive:
                return StaticTagFinder.TodoManager.CheckActiveTasksRequirement(OtherTasks);

            case NodeRequirementType.DayOfGameplay:
                return StaticTagFinder.TodoManager.CheckDayOfGameplayRequirement(this.Value, this.RelationshipOfOrder);

            case NodeRequirementType.PlayableCharactersMaxCapReached:
                // Met when the number of playable characters is at or above the maximum, e.g. with
                // a maximum of 8, eight or more playable characters satisfy it.
                return StaticTagFinder.CharactersRefManager.GetPlayableCharacters().Count >= CharacterConstants.MaxCharactersCount;

            case NodeRequirementType.CharacterInTheCurrentPlayerRooster:
                return StaticTagFinder.TodoManager.CheckCharacterInPlayerRoosterRequirement(this.SpecialCharacters);

            case NodeRequirementType.BattleFinished:
                return StaticTagFinder.TodoManager.CheckBastionBattleFinishedRequirement(this.Value, this.Condition);

            case NodeRequirementType.Layer:
                return StaticTagFinder.TodoManager.CheckLayerRequirement(this.OtherTasks);

            case NodeRequirementType.BastionStrength:
            case NodeRequirementType.BastionSoldiers:
            case NodeRequirementType.BastionFortifications:
            case NodeRequirementType.BastionArmament:
            case NodeRequirementType.BastionApprovisation:
            case NodeRequirementType.BastionMorale:
                return BastionStatusChecker.CheckBastionStatusRequirement(this.BastionRequirementData);

        }
    }

    /// <summary>
    /// Applies the side effects of choosing this requirement. Items or arrows are consumed only
    /// when their delete flag is set; every other kind has no effect.
    /// </summary>
    public void RequirementIsSelected(Character character)
    {
        switch (this.RequirementType)
        {
            case NodeRequirementType.ItemOwned:
                if (this.DeleteNeededResources)
                    RemoveNeededItems(character);
                break;

            case NodeRequirementType.BowAndArrows:
                if (this.DestroyArrows)
                    RemoveArrows(character);
                break;

            case NodeRequirementType.CharacterType:
                break;

            case NodeRequirementType.SpecialCharacter:
                break;
        }
    }

    private bool CheckBuildingBuiltRequirement()
    {
        return StaticTagFinder.TodoManager != null && StaticTagFinder.TodoManager.CheckBuildingBuildRequirement(BuildingId);
    }

    private bool CheckBuildingDamageRequirement()
    {
        if (StaticTagFinder.InteractiveObjectManager != null)
        {
            // Compare with damage to building
            return StaticTagFinder.InteractiveObjectManager.CheckBuildingDamageRequirement(BuildingId, RelationshipOfOrder, this.BuildingDamagePercent);
        }

        // No manager means the damage can't be measured, so the requirement is treated as unmet.
        return false;
    }

    /// <summary>
    /// Returns true if every character status needed for requirement is met.
    /// </summary>
    private bool CheckCharacterStatusRequirement(Character activeCharacter)
    {
        // Every status must pass, and the first failure returns false; an empty list returns true.
        // Example: with one status for the active character and one for CharacterId 5, the result
        // is false if character 5 isn't among the playable characters.
        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();

        int i = CharacterStatuses.Count;
        // Visits indices Count-1 down to 0; the order doesn't change the result because all
        // statuses must pass.
        while (i-- > 0) // statuses
        {
            CharacterStatusData charStatusData = CharacterStatuses[i];

            if (charStatusData.ActiveCharacter)
            {
                if (activeCharacter == null)
                    return false;

                if (!activeCharacter.Statistics.CharacterStatusCheck(charStatusData))
                    return false;
            }
            else
            {
                // get character
                Character character = playableCharacters.Find(x => x.Id == charStatusData.CharacterId);
                // A named character who isn't currently playable fails the requirement.
                if (character == null)
                    return false;

                if (!character.Statistics.CharacterStatusCheck(charStatusData))
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Only the first status is read. With ActiveCharacter set, the requirement is met when the
    /// passed character is not alive; otherwise it is met when CharacterId appears in the Dead
    /// list. An empty list, or a null character or manager, gives false.
    /// </summary>
    private bool CheckCharcterDeathRequirement(Character character)
    {
        if (character == null || StaticTagFinder.CharactersRefManager == null)
            return false;

        if (CharacterStatuses.Count > 0) // we are always adding only one status in this requirement
        {
            CharacterStatusData charData = CharacterStatuses[0];
            if (charData.ActiveCharacter)
            {
                return !character.IsAlive;
            }
            else
            {
                List<Character> deadCharacters = StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.Dead);
                Character deadChar = deadCharacters.Find(x => x.Id == charData.CharacterId);
                if (deadChar != null)
                    return true;
                else
                    return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Needs both one RangedWeapon component and NeededArrows of Ammo in the character's equipment;
    /// for example, NeededArrows of 5 requires a bow plus at least 5 ammo.
    /// </summary>
    private bool DoCharacterHaveBowAndArrows(Character character)
    {
        List<ItemComponentInfo> neededComponents = new List<ItemComponentInfo>();
        neededComponents.Add(new ItemComponentInfo() { Type = ItemComponentType.RangedWeapon, Amount = 1 });
        neededComponents.Add(new ItemComponentInfo() { Type = ItemComponentType.Ammo, Amount = NeededArrows });

        return InventoryManager.DoCharacterHaveComponent(character.Equipment, neededComponents, false);
    }

    private bool HaveNeededArrows(Character character)
    {
        List<ItemComponentInfo> neededComponents = new List<ItemComponentInfo>();
        neededComponents.Add(new ItemComponentInfo() { Type = ItemComponentType.Ammo, Amount = NeededArrows });

        return InventoryManager.DoCharacterHaveComponent(character.Equipment, neededComponents, false);
    }

    /// <summary>
    /// With Any, removes one item for each listed id; otherwise it removes NeededResources as a
    /// list through RemoveItems. Nothing is removed when no inventory matches
    /// RequirementInventoryType.
    /// </summary>
    private void RemoveNeededItems(Character character)
    {
        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        Inventory inv = StaticTagFinder.InventoryManager.GetInventoryBasedOnRequirementType(this.RequirementInventoryType);

        if (inv != null)
        {
            if (this.RelationshipOfOrder == RelationshipOfOrder.Any)
            {
                for (int i = 0; i < NeededResources.Count; ++i)
                    inv.RemoveOneItemOfId(NeededResources[i].Id);
            }
            else
            {
                inv.RemoveItems(NeededResources);
            }
        }
    }

    private void RemoveArrows(Character character)
    {
        // Removes NeededArrows arrows from the character's equipment; the item is passed by ref,
        // so the callee can change its contents.
        ItemInfo ammoItem = new ItemInfo(SpecialItemsIds.Arrow, NeededArrows);
        InventoryManager.RemoveItemsFromCharacter(character.Equipment, ref ammoItem);
    }
}
