using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRequirementLabelItem : MonoBehaviour
{
    public GameObject HighlightObject;
    public GameObject RemoveArgumentHighlightObject;
    public TextMeshProUGUI LabelText;

    public Button EditButton;

    public Transform MiniaturesHolder;
    /// <summary>
    /// Node context, filled only by the UiNodeEdit overload of Init. A non-null _controller sends
    /// DeleteClick and EditClick down the node branch, which is checked first.
    /// </summary>
    private UiNodeEdit _controller;
    private UiNodeItem _uiNode;
    private NodeRequirement _nodeRequirement;
    public UiMiniaturePileItem UiMiniaturePrefab;
    private readonly List<UiMiniaturePileItem> _uiMiniatures = new List<UiMiniaturePileItem>();

    /// <summary>
    /// Task and trigger context. The UiTodoElementEdit overload sets _todoController and
    /// _todoElement; the trigger window overload sets _triggerManager and _triggerElements. Both
    /// set _todoRequirement, which the shared label helpers test against null to choose the task
    /// branch.
    /// </summary>
    private UiTodoElementEdit _todoController;
    private TodoElement _todoElement;
    private TodoRequirement _todoRequirement;
    /// <summary>
    /// Chooses whether the row's index is looked up in the activation list or the deactivation list
    /// of _todoElement. The trigger window overload always sets it to true.
    /// </summary>
    private bool _isActivationRequirement;
    private UiNodeTriggerEditorWindow _triggerManager;
    private List<TriggerElement> _triggerElements;

    /// <summary>
    /// Null when the trigger list is null or empty. SetTodoLabel uses this to decide whether the
    /// index comes from the trigger element or from _todoElement.
    /// </summary>
    private TriggerElement _firstTriggerElement => (_triggerElements == null || _triggerElements.Count == 0) ? null : _triggerElements[0];


    /// <summary>
    /// InitResourceMiniatures loops while i &lt; _maxItemMiniatures - 1, so a value of 3 lets the
    /// row show at most two miniatures.
    /// </summary>
    private int _maxItemMiniatures = 3;

    /// <summary>
    /// Node requirement types whose row shows the edit button. Any type not in this list hides it,
    /// and such a row can only be deleted.
    /// </summary>
    private readonly List<NodeRequirementType> _editableNodeRequirements = new List<NodeRequirementType>
    {
        NodeRequirementType.ItemOwned,
        NodeRequirementType.BuildingBuilt,
        NodeRequirementType.BuildingDamage,
        NodeRequirementType.SpecialCharacter,
        NodeRequirementType.CharacterType,
        NodeRequirementType.BowAndArrows,
        NodeRequirementType.PileCollected,
        NodeRequirementType.CharacterStatus,
        NodeRequirementType.CharacterDeath,
        NodeRequirementType.TextEvent,
        NodeRequirementType.TaskCompleted,
        NodeRequirementType.TaskActive,
        NodeRequirementType.DayOfGameplay,
        NodeRequirementType.CharacterInTheCurrentPlayerRooster,
        NodeRequirementType.BattleFinished,
        NodeRequirementType.BastionStrength,
        NodeRequirementType.BastionSoldiers,
        NodeRequirementType.BastionFortifications,
        NodeRequirementType.BastionArmament,
        NodeRequirementType.BastionApprovisation,
        NodeRequirementType.BastionMorale,
        NodeRequirementType.Layer
    };

    /// <summary>
    /// Task requirement types that hide the edit button when running inside the Unity editor.
    /// </summary>
    private readonly List<TodoRequirementType> _notEditableTaskRequirementsEditor = new List<TodoRequirementType>()
    {
        TodoRequirementType.FireStarted,
        TodoRequirementType.FireStopped,
        TodoRequirementType.PlayableCharactersMaxCapReached
    };

    /// <summary>
    /// Task requirement types that hide the edit button in a built player. This list also contains
    /// Layer, so Layer requirements can be edited in the editor but not in a build.
    /// </summary>
    private readonly List<TodoRequirementType> _notEditableTaskRequirementsBuild = new List<TodoRequirementType>()
    {
        TodoRequirementType.FireStarted,
        TodoRequirementType.FireStopped,
        TodoRequirementType.PlayableCharactersMaxCapReached,
        TodoRequirementType.Layer
    };

    /// <summary>
    /// Picks one of the two lists above through Application.isEditor each time it is read.
    /// </summary>
    private List<TodoRequirementType> _notEditableTaskRequiremtns => Application.isEditor
        ? _notEditableTaskRequirementsEditor
        : _notEditableTaskRequirementsBuild;

    /// <summary>
    /// Trigger window context. SetTodoLabel's else branch reads _todoElement, and this overload
    /// never assigns it, so triggerElements must hold at least one element for the index lookup to
    /// go through _firstTriggerElement.
    /// </summary>
    public void Init(UiNodeTriggerEditorWindow controller, List<TriggerElement> triggerElements, TodoRequirement requirement)
    {
        _isActivationRequirement = true;
        _triggerManager = controller;
        _triggerElements = triggerElements;
        _todoRequirement = requirement;
        // The edit button stays visible unless the type is on the non-editable list for the
        // current environment.
        EditButton.gameObject.SetActive(!_notEditableTaskRequiremtns.Contains(_todoRequirement.TodoRequirementType));
        SetTodoLabel();
    }

    /// <summary>
    /// Node context. The label index comes from uiNode.NodeData.NodeRequirements, so
    /// nodeRequirement is expected to be in that list; otherwise IndexOf returns -1 and the label
    /// begins with "(-1)".
    /// </summary>
    public void Init(UiNodeEdit controller, UiNodeItem uiNode, NodeRequirement nodeRequirement)
    {
        _nodeRequirement = nodeRequirement;
        _controller = controller;
        _uiNode = uiNode;
        // Unlike task rows, node rows use a whitelist: the button is shown only for the types
        // listed in _editableNodeRequirements.
        var uiCanBeEdited = _editableNodeRequirements.Contains(_nodeRequirement.RequirementType);
        EditButton.gameObject.SetActive(uiCanBeEdited);
        SetTextEventLabel();
    }

    public void Init(UiTodoElementEdit todoController, TodoElement todoElement, TodoRequirement todoRequirement, bool isActivationRequirement)
    {
        _isActivationRequirement = isActivationRequirement;
        _todoController = todoController;
        _todoElement = todoElement;
        _todoRequirement = todoRequirement;
        EditButton.gameObject.SetActive(!_notEditableTaskRequiremtns.Contains(_todoRequirement.TodoRequirementType));
        SetTodoLabel();
    }

    /// <summary>
    /// Writes the task requirement label in the form "(index) Type details". The index is the
    /// requirement's position in its owning list, or -1 if IndexOf does not find it. For example, a
    /// TextEvents requirement at position 0 with one node trigger 12.3 becomes "(0) &lt;type&gt;
    /// 12.3 ".
    /// </summary>
    private void SetTodoLabel()
    {
        // The second highlight object shows whether the requirement has RemoveAfterActivation set.
        RemoveArgumentHighlightObject.SetActive(_todoRequirement.RemoveAfterActivation);
        var index = 0;
        if (_firstTriggerElement != null)
        {
            // In the trigger window the index always comes from the first trigger element's
            // activation list, whatever the requirement's role is.
            index = _firstTriggerElement.ActivationRequirements.IndexOf(_todoRequirement);
        }
        else
        {
            index = _isActivationRequirement 
                ? _todoElement.ActivationRequirements.IndexOf(_todoRequirement) 
                : _todoElement.DeactivationRequirements.IndexOf(_todoRequirement);
        }

        var capitalizedWord = _todoRequirement.TodoRequirementType.ToString().ToProperCase();
        // Miniatures are hidden before the switch so that ones left from an earlier label on a
        // reused row disappear. Only the ItemOwned branch turns them back on.
        HideMiniatures();
        switch (_todoRequirement.TodoRequirementType)
        {
            case TodoRequirementType.TextEvents:
                LabelText.text = $"({index}) {capitalizedWord} {GetTextEventsLabel()}";
                break;
            case TodoRequirementType.ItemEquipped:
                // An ItemId of 0 is shown as NONE rather than as the number.
                LabelText.text = $"({index}) {capitalizedWord} ID: {(_todoRequirement.ItemId != 0 ? _todoRequirement.ItemId.ToString() : "NONE")}";
                break;
            case TodoRequirementType.ItemOwned:
                if (_todoRequirement.RequirementInventoryType == RequirementInventoryType.ItemsSentToBastionSinceTaskActivated)
                {
                    // Only the ItemsSentToBastionSinceTaskActivated inventory type sets the label
                    // font size to 10.
                    LabelText.fontSize = 10;
                }
                // The label runs over two lines: the relationship on the first and the inventory
                // type in brackets on the second. The resource miniatures are then filled from the
                // requirement's Resources list.
                LabelText.text = $"({index}) {capitalizedWord} {_todoRequirement.RelationshipOfOrder.ToStringValue()}\n ({_todoRequirement.RequirementInventoryType.ToString().ToProperCase()})";
                InitResourceMiniatures(_todoRequirement.Resources);
                break;
            case TodoRequirementType.PileCollected:
                LabelText.text = $"({index}) {capitalizedWord} ID: {(_todoRequirement.PileId != 0 ? _todoRequirement.PileId.ToString() : "NONE")}";
                break;
            case TodoRequirementType.TasksCompleted:
            case TodoRequirementType.TasksActive:
                LabelText.text = $"({index}) {capitalizedWord} {GetOtherTasksLabel()}";
                break;
            case TodoRequirementType.BuildingBuilt:
            case TodoRequirementType.BuildingUnderConstruction:
                // Looks up the building by BuildingId. When no building matches, the name part is
                // empty and the label ends after the type word.
                var buildingBaseData = EditorSTF.ModData.BuildingsData.Find(x => x.Id == _todoRequirement.BuildingId);
                LabelText.text = $"({index}) {capitalizedWord} {(buildingBaseData != null ? buildingBaseData.GetTranslatedNameWithTier() : string.Empty)} ";
                break;
            case TodoRequirementType.BuildingDamage:
                LabelText.text = GetBuildingDamageStatusLabel(index);
                break;
            case TodoRequirementType.CharacterStatus:
                LabelText.text = GetTodoCharacterStatusLabel(index);
                break;
            case TodoRequirementType.AnimalStatus:
                LabelText.text = GetTodoAnimalStatusLabel(index);
                break;
            case TodoRequirementType.BedOwned:
                var relationshipOfBeds = _todoRequirement.RelationshipOfOrder.ToStringValue();
                // With RelationshipOfOrder.Any the count is dropped and only the relationship text
                // is kept; the same rule applies to days below.
                var bedNumber = _todoRequirement.RelationshipOfOrder != RelationshipOfOrder.Any
                    ? _todoRequirement.BedsOwned.ToString()
                    : string.Empty;
                LabelText.text = $"({index}) {capitalizedWord} {relationshipOfBeds} {bedNumber} ";
                break;
            case TodoRequirementType.DayOfGameplay:
                var relationshipOfDays = _todoRequirement.RelationshipOfOrder.ToStringValue();
                var dayNumber = _todoRequirement.RelationshipOfOrder != RelationshipOfOrder.Any
                    ? _todoRequirement.Day.ToString()
                    : string.Empty;
                LabelText.text = $"({index}) {capitalizedWord} {relationshipOfDays} {dayNumber} ";
                break;
            case TodoRequirementType.BastionBattleTick:
                // Building the label writes back to the data: a None consequence category is
                // replaced with Defenders on the requirement itself before it is shown.
                if (_todoRequirement.BastionConsequenceCategory == BastionConsequenceCategory.None) _todoRequirement.BastionConsequenceCategory = BastionConsequenceCategory.Defenders;
                LabelText.text = $"({index}) {capitalizedWord}: {_todoRequirement.BastionConsequenceCategory.ToString().ToProperCase()}";
                break;
            case TodoRequirementType.TrebuchetPileCreated:
            case TodoRequirementType.TrebuchetPilesCollected:
                // IsCorpse selects between the two pile kinds shown after the colon.
                LabelText.text = $"({index}) {capitalizedWord}: {(_todoRequirement.IsCorpse ? "Corpses" : "Stones")}";
                break;
            case TodoRequirementType.BattleFinished:
                var bastionData = EditorSTF.ModData.BastionData;
                var battleName = string.Empty;
                // A BattleId that matches no attack in BastionData.Attacks produces an error
                // string in the label instead of throwing.
                if (!bastionData.Attacks.Exists(x => x.Id == _todoRequirement.BattleId))
                {
                    battleName = "ERROR! no battle with ID: " + _todoRequirement.BattleId;
                }
                else
                {
                    var battle = bastionData.Attacks.Find(x => x.Id == _todoRequirement.BattleId);
                    // For example, an attack with Id 5, SetExactDay true and Day 12 is shown as
                    // "Attack #5 (day 12)"; without SetExactDay it is "Attack #5 ".
                    battleName = $"Attack #{battle.Id} {(battle.SetExactDay ? $"(day {battle.Day})" : string.Empty)}";
                }
                // The requirement's Condition flag is shown as "(yesterday)" after the battle
                // name.
                var isYesterdayCondition = _todoRequirement.Condition;
                LabelText.text = $"({index}) {capitalizedWord} {battleName} {(isYesterdayCondition ? "(yesterday)" : string.Empty)}";
                break;
            case TodoRequirementType.PlayableCharactersMaxCapReached:
                LabelText.text = $"({index}) {capitalizedWord} - {4}";
                break;
            case TodoRequirementType.CharacterInTheCurrentPlayerRooster:
                LabelText.text = GetTaskCharacterPlayerRoosterLabel(index);
                break;
            case TodoRequirementType.Layer:
                // The Layer label does not start with the "(index)" prefix that the other branches
                // add.
                LabelText.text = GetLayerLabel();
                break;
            case TodoRequirementType.BastionStrength:
            case TodoRequirementType.BastionSoldiers:
            case TodoRequirementType.BastionFortifications:
            case TodoRequirementType.BastionArmament:
            case TodoRequirementType.BastionApprovisation:
            case TodoRequirementType.BastionMorale:
                // All six bastion types share one formatter, which reads BastionRequirementData
                // rather than the switch type.
                LabelText.text = GetBastionStatusLabel(index, _todoRequirement.BastionRequirementData);
                break;
            default:
                LabelText.text = $"({index}) {capitalizedWord}";
                break;
        }
    }

    /// <summary>
    /// Despite its name, this builds the label for any node requirement, taking the index from the
    /// owning node's requirement list. The cases mirror SetTodoLabel but read the node
    /// requirement's own fields.
    /// </summary>
    private void SetTextEventLabel()
    {
        var capitalizedWord = _nodeRequirement.RequirementType.ToString().ToProperCase();
        var index = _uiNode.NodeData.NodeRequirements.IndexOf(_nodeRequirement);
        HideMiniatures();
        switch (_nodeRequirement.RequirementType)
        {
            case NodeRequirementType.BowAndArrows:
                LabelText.text = $"({index}) {capitalizedWord} ({_nodeRequirement.NeededArrows})";
                break;
            case NodeRequirementType.ItemOwned:
                if (_nodeRequirement.RequirementInventoryType == RequirementInventoryType.ItemsSentToBastionSinceTaskActivated)
                {
                    LabelText.fontSize = 10;
                }
                LabelText.text = $"({index}) {capitalizedWord} {_nodeRequirement.RelationshipOfOrder.ToStringValue()}\n ({_nodeRequirement.RequirementInventoryType.ToString().ToProperCase()})";
                InitResourceMiniatures(_nodeRequirement.NeededResources);
                break;
            case NodeRequirementType.BuildingBuilt:
                var buildingBaseData = EditorSTF.ModData.BuildingsData.Find(x => x.Id == _nodeRequirement.BuildingId);
                // Node building labels use the translated base name, while task building labels
                // use GetTranslatedNameWithTier.
                LabelText.text = $"({index}) {capitalizedWord} {(buildingBaseData != null ? LanguageManager.Translate(buildingBaseData.Name) : string.Empty)} ";
                break;
            case NodeRequirementType.BuildingDamage:
                LabelText.text = GetBuildingDamageStatusLabel(index);
                break;
            case NodeRequirementType.SpecialCharacter:
                LabelText.text = GetSpecialCharacterLabel(index);
                break;
            case NodeRequirementType.CharacterType:
                LabelText.text = GetCharacterTypeLabel(index);
                break;
            case NodeRequirementType.CharacterStatus:
            case NodeRequirementType.CharacterDeath:
                LabelText.text = GetNodeCharacterStatusLabel(index);
                break;
            case NodeRequirementType.TextEvent:
                LabelText.text = $"({index}) {capitalizedWord} {GetTextEventsLabel()}";
                break;
            case NodeRequirementType.TaskCompleted:
            case NodeRequirementType.TaskActive:
                LabelText.text = $"({index}) {capitalizedWord} {GetOtherTasksLabel()}";
                break;
            case NodeRequirementType.DayOfGameplay:
                var relationshipOfDays = _nodeRequirement.RelationshipOfOrder.ToStringValue();
                // For node requirements the day number is stored in the generic Value field.
                var dayNumber = _nodeRequirement.RelationshipOfOrder != RelationshipOfOrder.Any
                    ? _nodeRequirement.Value.ToString()
                    : string.Empty;
                LabelText.text = $"({index}) {capitalizedWord} {relationshipOfDays} {dayNumber} ";
                break;
            case NodeRequirementType.PlayableCharactersMaxCapReached:
                LabelText.text = $"({index}) {capitalizedWord} - {4}";
                break;
            case NodeRequirementType.CharacterInTheCurrentPlayerRooster:
                // This type reuses the special-character formatter, so the names come from
                // SpecialCharacters.
                LabelText.text = GetSpecialCharacterLabel(index);
                break;
            case NodeRequirementType.PileCollected:
                // A PileUnlockId of 0 is shown as NONE.
                LabelText.text = $"({index}) {capitalizedWord} ID: {(_nodeRequirement.PileUnlockId != 0 ? _nodeRequirement.PileUnlockId.ToString() : "NONE")}";
                break;
            case NodeRequirementType.BattleFinished:
                var bastionData = EditorSTF.ModData.BastionData;
                var battleName = string.Empty;
                // Here Value holds the battle id that is matched against the attack list.
                if (!bastionData.Attacks.Exists(x => x.Id == _nodeRequirement.Value))
                {
                    battleName = "ERROR! no battle with ID: " + _nodeRequirement.Value;
                }
                else
                {
                    var battle = bastionData.Attacks.Find(x => x.Id == _nodeRequirement.Value);
                    battleName = $"Attack #{battle.Id} {(battle.SetExactDay ? $"(day {battle.Day})" : string.Empty)}";
                }
                var isYesterdayCondition = _nodeRequirement.Condition;
                LabelText.text = $"({index}) {capitalizedWord} {battleName} {(isYesterdayCondition ? "(yesterday)" : string.Empty)}";
                break;
            case NodeRequirementType.Layer:
                LabelText.text = GetLayerLabel();
                break;
            case NodeRequirementType.BastionStrength:
            case NodeRequirementType.BastionSoldiers:
            case NodeRequirementType.BastionFortifications:
            case NodeRequirementType.BastionArmament:
            case NodeRequirementType.BastionApprovisation:
            case NodeRequirementType.BastionMorale:
                LabelText.text = GetBastionStatusLabel(index, _nodeRequirement.BastionRequirementData);
                break;
            default:
                LabelText.text = $"({index}) {capitalizedWord}";
                break;
        }
    }
    
    /// <summary>
    /// Formats a bastion requirement. Approvisation becomes Food or Water depending on IsFood, and
    /// only Soldiers adds the defender state. For example, index 2, Approvisation, IsFood true,
    /// Value 50 and IsRelativeValue true give "(2) Bastion Food &lt;relationship&gt; 50%".
    /// </summary>
    private string GetBastionStatusLabel(int requirementIndex, BastionRequirementData data)
    {
        var sb = new System.Text.StringBuilder();
        string dataType;
        if (data.RequirementType == BastionRequirementType.Approvisation)
        {
            dataType = data.IsFood ? "Food" : "Water";
        }
        else
        {
            dataType = data.RequirementType.ToString();
        }
        if (data.RequirementType == BastionRequirementType.Soldiers)
        {
            sb.AppendFormat("({0}) Bastion {1} {2} {3} {4}",requirementIndex, data.BastionDefenderState, dataType,
                data.RelationshipOfOrder.ToStringValue(),
                data.Value);
        }
        else
        {
            sb.AppendFormat("({0}) Bastion {1} {2} {3}",requirementIndex, dataType,
                data.RelationshipOfOrder.ToStringValue(),
                data.Value);
        }

        // The percent sign is appended at the end only when the value is relative.
        if (data.IsRelativeValue) sb.Append("%");
        return sb.ToString();
    }

    /// <summary>
    /// Lists the node's character types by their ToString value, each followed by a space, so the
    /// label ends with a trailing space.
    /// </summary>
    private string GetCharacterTypeLabel(int requirementIndex)
    {
        var capitalizedWord = _nodeRequirement.RequirementType.ToString().ToProperCase();
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append($"({requirementIndex}) {capitalizedWord} ");
        for (int i = 0; i < _nodeRequirement.CharacterTypes.Count; i++)
        {
            stringBuilder.Append(_nodeRequirement.CharacterTypes[i]);
            stringBuilder.Append(' ');
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Resolves each id in SpecialCharacters against the mod's character data. Ids with no match
    /// are skipped without comment, and names are added untranslated.
    /// </summary>
    private string GetSpecialCharacterLabel(int requirementIndex)
    {
        var capitalizedWord = _nodeRequirement.RequirementType.ToString().ToProperCase();
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append($"({requirementIndex}) {capitalizedWord} ");
        for (int i = 0; i < _nodeRequirement.SpecialCharacters.Count; i++)
        {
            var charData = EditorSTF.ModData.CharactersData.Find(x => x.Id == _nodeRequirement.SpecialCharacters[i]);
            if (charData != null)
            {
                stringBuilder.Append(charData.Name);
                stringBuilder.Append(' ');
            }
        }
        return stringBuilder.ToString();
    }
    
    /// <summary>
    /// Task counterpart of GetSpecialCharacterLabel that reads CharacterIds. Unknown ids are
    /// dropped in the same way.
    /// </summary>
    private string GetTaskCharacterPlayerRoosterLabel(int requirementIndex)
    {
        var capitalizedWord = _todoRequirement.TodoRequirementType.ToString().ToProperCase();
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append($"({requirementIndex}) {capitalizedWord} ");
        for (int i = 0; i < _todoRequirement.CharacterIds.Count; i++)
        {
            var charData = EditorSTF.ModData.CharactersData.Find(x => x.Id == _todoRequirement.CharacterIds[i]);
            if (charData != null)
            {
                stringBuilder.Append(charData.Name);
                stringBuilder.Append(' ');
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Entries flagged ActiveCharacter print a fixed phrase and skip the lookup. The others are
    /// resolved by CharacterId and shown with translated names, and unknown ids add nothing.
    /// </summary>
    private string GetNodeCharacterStatusLabel(int requirementIndex)
    {
        var capitalizedWord = _nodeRequirement.RequirementType.ToString().ToProperCase();
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.AppendFormat("({0}) {1} ",requirementIndex, capitalizedWord);
        for (int i = 0; i < _nodeRequirement.CharacterStatuses.Count; i++)
        {
            var charData = _nodeRequirement.CharacterStatuses[i];
            if (charData.ActiveCharacter)
            {
                stringBuilder.Append("Active character ");
                continue;
            }
            var finalCharData = EditorSTF.ModData.CharactersData.Find(x => x.Id == charData.CharacterId);
            if (finalCharData != null)
            {
                stringBuilder.Append(LanguageManager.Translate(finalCharData.Name) + ' ');
            }
            
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Deactivates the pooled miniatures without destroying them, so InitResourceMiniatures can
    /// reuse them later.
    /// </summary>
    private void HideMiniatures()
    {
        for (int i = 0; i < _uiMiniatures.Count; i++)
        {
            _uiMiniatures[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills miniature slots 0 and 1 from the items list, reusing a pooled instance where one
    /// exists at that index and instantiating a new one otherwise. With 3 items, only items 0 and 1
    /// are shown; with 1 item, only slot 0 is activated and slot 1 stays hidden.
    /// </summary>
    private void InitResourceMiniatures(List<ItemInfo> items)
    {
        for (int i = 0; i < _maxItemMiniatures - 1; i++)
        {
            if (i < items.Count)
            {
                // No pooled instance exists at index i yet. Because i increases one step at a
                // time, the new instance is added at index i, which keeps pool positions lined up
                // with item positions.
                if (i > _uiMiniatures.Count - 1)
                {
                    var randomValue = new RandomValue(items[i]);
                    var uiMiniature = Instantiate(UiMiniaturePrefab, MiniaturesHolder);
                    uiMiniature.Init(randomValue);
                    _uiMiniatures.Add(uiMiniature);
                }
                else
                {
                    var randomValue = new RandomValue(items[i]);
                    var uiMiniature = _uiMiniatures[i];
                    uiMiniature.Init(randomValue);
                    uiMiniature.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Reads the node requirement's triggers first and falls back to the task requirement's; if
    /// both are null the result is empty. Each trigger whose RootNodeId matches a text event adds
    /// "root.node " for a node trigger or "root " for a root trigger. Triggers with neither flag,
    /// or with no matching text event, add nothing.
    /// </summary>
    private string GetTextEventsLabel()
    {
        var textEventBaseDatas = new List<NodeObjectTriggerData>();
        if (_nodeRequirement != null)
        {
            textEventBaseDatas = _nodeRequirement.NodeTriggersData;
        }
        else if (_todoRequirement != null)
        {
            textEventBaseDatas = _todoRequirement.NodeTriggersData;
        }
        var stringBuilder = new System.Text.StringBuilder();
        for (int i = 0; i < textEventBaseDatas.Count; i++)
        {
            var nodeData = textEventBaseDatas[i];
            var textEvent = EditorSTF.ModData.TextEventsData.Find(x => x.Id == nodeData.RootNodeId);
            if (textEvent != null)
            {
                if (nodeData.IsNodeTrigger)
                {
                    stringBuilder.AppendFormat("{0}.{1} ", textEvent.Id, nodeData.NodeId);
                }
                else if (nodeData.IsRootNodeTrigger) 
                {
                    stringBuilder.AppendFormat("{0} ", textEvent.Id);
                }
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Checks the task requirement before the node requirement. GetLayerLabel checks them the other
    /// way round, which matters only if both are set.
    /// </summary>
    private string GetOtherTasksLabel()
    {
        // Each task id is formatted through AppendFormat and followed by a space.
        var stringBuilder = new System.Text.StringBuilder();
        if (_todoRequirement != null)
        {
            for (int i = 0; i < _todoRequirement.OtherTasks.Count; i++)
            {
                stringBuilder.AppendFormat("{0} ", _todoRequirement.OtherTasks[i]);
            }
        }
        else if (_nodeRequirement != null)
        {
            for (int i = 0; i < _nodeRequirement.OtherTasks.Count; i++)
            {
                stringBuilder.AppendFormat("{0} ", _nodeRequirement.OtherTasks[i]);
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Formats a building damage requirement, preferring the task requirement when it is set. If
    /// the building id matches nothing, only the "(index) Type " prefix is returned.
    /// </summary>
    private string GetBuildingDamageStatusLabel(int requirementIndex)
    {
        var capitalizedWordTodo = string.Empty;
        var capitalizedWordNode = string.Empty;
        if (_todoRequirement != null)
        {
            capitalizedWordTodo = _todoRequirement.TodoRequirementType.ToString().ToProperCase();
        }

        if (_nodeRequirement != null)
        {
            capitalizedWordNode = _nodeRequirement.RequirementType.ToString().ToProperCase();
        }

        var stringBuilder = new System.Text.StringBuilder();
        if (_todoRequirement != null)
        {
            stringBuilder.AppendFormat("({0}) {1} ",requirementIndex, capitalizedWordTodo);
            var buildingBaseData = EditorSTF.ModData.BuildingsData.Find(x => x.Id == _todoRequirement.BuildingId);
            if (buildingBaseData != null)
            {
                // The result reads as translated building name, relationship, then damage percent;
                // with RelationshipOfOrder.Any the percent is left out, leaving a trailing space.
                stringBuilder.AppendFormat("{0} {1} {2}", LanguageManager.Translate(buildingBaseData.Name), _todoRequirement.RelationshipOfOrder.ToStringValue(), _todoRequirement.RelationshipOfOrder != RelationshipOfOrder.Any ? _todoRequirement.BuildingDamagePercent.ToString() : string.Empty);
            }
        }
        else if (_nodeRequirement != null)
        {
            stringBuilder.AppendFormat("({0}) {1} ",requirementIndex, capitalizedWordNode);
            var buildingBaseData = EditorSTF.ModData.BuildingsData.Find(x => x.Id == _nodeRequirement.BuildingId);
            if (buildingBaseData != null)
            {
                stringBuilder.AppendFormat("{0} {1} {2}", LanguageManager.Translate(buildingBaseData.Name), _nodeRequirement.RelationshipOfOrder.ToStringValue(), _nodeRequirement.RelationshipOfOrder != RelationshipOfOrder.Any ? _nodeRequirement.BuildingDamagePercent.ToString() : string.Empty);
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Task counterpart of GetNodeCharacterStatusLabel. Here the flag that skips the lookup is
    /// AnyCharacter, not ActiveCharacter.
    /// </summary>
    private string GetTodoCharacterStatusLabel(int requirementIndex)
    {
        var capitalizedWord = _todoRequirement.TodoRequirementType.ToString().ToProperCase();
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.AppendFormat("({0}) {1} ",requirementIndex, capitalizedWord);
        for (int i = 0; i < _todoRequirement.CharacterStatuses.Count; i++)
        {
            var charData = _todoRequirement.CharacterStatuses[i];
            if (charData.AnyCharacter)
            {
                stringBuilder.Append("Any character ");
                continue;
            }

            var finalCharData = EditorSTF.ModData.CharactersData.Find(x => x.Id == charData.CharacterId);
            if (finalCharData != null)
            {
                stringBuilder.Append(LanguageManager.Translate(finalCharData.Name) + ' ');
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Each animal status adds its type, relationship and value in that order. Because the format
    /// string ends with no space, consecutive entries are written directly after one another.
    /// </summary>
    private string GetTodoAnimalStatusLabel(int requirementIndex)
    {
        var capitalizedWord = _todoRequirement.TodoRequirementType.ToString().ToProperCase();
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.AppendFormat("({0}) {1} ", requirementIndex, capitalizedWord);
        for (int i = 0; i < _todoRequirement.AnimalStatuses.Count; i++)
        {
            var animalData = _todoRequirement.AnimalStatuses[i];
            stringBuilder.AppendFormat("{0} {1} {2}", 
                animalData.AnimalStatusType, 
                animalData.RelationshipOfOrder.ToStringValue(),
                animalData.Value);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Layer requirements store their layer ids in OtherTasks. This method checks the node
    /// requirement before the task requirement.
    /// </summary>
    private string GetLayerLabel()
    {
        var stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append("Layer");
        if (_nodeRequirement != null)
        {
            for (int i = 0; i < _nodeRequirement.OtherTasks.Count; i++)
            {
                stringBuilder.AppendFormat(" {0}", _nodeRequirement.OtherTasks[i]);
            }
        }
        else if (_todoRequirement != null)
        {
            for (int i = 0; i < _todoRequirement.OtherTasks.Count; i++)
            {
                stringBuilder.AppendFormat(" {0}", _todoRequirement.OtherTasks[i]);
            }
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Asks for confirmation and performs the removal only in the callback. The owner is chosen in
    /// order: node controller, task element controller, trigger window. Each one removes the
    /// requirement and refreshes its view.
    /// </summary>
    public void DeleteClick()
    {
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            if (_controller != null)
            {
                _controller.RemoveRequirement(_nodeRequirement);
            }
            else if (_todoController != null)
            {
                // The requirement is removed from one list only, and the deactivation list is
                // checked first. Afterwards the task controller rebuilds its rows and tries to
                // restore both scroll positions.
                if (_todoElement.DeactivationRequirements.Contains(_todoRequirement))
                {
                    _todoElement.DeactivationRequirements.Remove(_todoRequirement);
                }
                else if (_todoElement.ActivationRequirements.Contains(_todoRequirement))
                {
                    _todoElement.ActivationRequirements.Remove(_todoRequirement);
                }

                _todoController.RefreshRequirements();
                _todoController.TryToRestoreActivationDeactivationScrollBarPositions();
            }
            else if (_triggerManager != null)
            {
                _triggerManager.RemoveRequirement(_todoRequirement);
            }
        }, "Are you sure you want to delete this requirement? (It cannot be undone)", null, null, true, false, false);
    }

    /// <summary>
    /// Uses the same routing as DeleteClick. The task and trigger paths open the shared requirement
    /// editor with a refresh callback so the rows can be rebuilt afterwards; the trigger path
    /// passes no task element.
    /// </summary>
    public void EditClick()
    {
        if (_controller != null)
        {
            _controller.EditRequirement(_nodeRequirement);
        }
        else if (_todoController != null)
        {
            EditorSTF.UiEditorManager.InitEditRequirement(_todoRequirement, _todoController.GetCurrentTodoElement(), _todoController.RefreshRequirements);
        }
        else if (_triggerManager != null)
        {
            EditorSTF.UiEditorManager.InitEditRequirement(_todoRequirement, null, _triggerManager.RefreshRequirements);
        }
    }

    /// <summary>
    /// Shows or hides the row's selection highlight, which is separate from the
    /// RemoveAfterActivation highlight.
    /// </summary>
    public void SetHighlightActive(bool state)
    {
        HighlightObject.SetActive(state);
    }
}
