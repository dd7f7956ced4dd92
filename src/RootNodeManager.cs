/*
 * Builds every RootNode from loaded text event data and answers node lookups by text event id and
 * node id. InitData must run first: it creates a TextEventNode per node entry, groups them by
 * event id, and builds each RootNode with its first nodes and an AnyNode forced to Button type.
 * End-of-day triggers are queued here: TryStartEndOfDayTextEvent starts the first ready one, and
 * each finished tree calls TrySetNightChoicesModeAtEndOfTextEvent to start the next or move on to
 * night choices. GainedItemsInventory is created on first use and emptied into a pile when a tree
 * finishes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RootNodeManager : MonoBehaviour
{
    /// <summary>
    /// Cleared by RootNode.ActivateFirstNarration at each event start; RootNode.TryEndCurrentPhase
    /// acts on it when a tree finishes.
    /// </summary>
    public bool EndCurrentPhaseAtEndOfTextEvent;
    /// <summary>
    /// Set when an end-of-day trigger is queued, and cleared only when no queued event remains and
    /// night choices start.
    /// </summary>
    public bool SetNightChoicesAtEndOfTextEvent;

    public List<RootNode> RootNodes = new List<RootNode>();

    private List<TextEventNode> _nodes = new List<TextEventNode>();

    private List<TextEventBaseData> _textEvents = new List<TextEventBaseData>();
    /// <summary>
    /// Node lists keyed by text event id; lookups select the event's list first and then scan it
    /// for the node id.
    /// </summary>
    private Dictionary<int, List<TextEventNode>> _textEventNodes = new Dictionary<int, List<TextEventNode>>();

    /// <summary>
    /// Registered triggers are checked each end of day; ready ones are copied into the viable queue
    /// below and started one at a time.
    /// </summary>
    private List<ExpeditionTrigger> _triggersToActivateAtEndOfDay = new List<ExpeditionTrigger>();
    private List<ExpeditionTrigger> _viableTriggersToActivateAtEndOfDay = new List<ExpeditionTrigger>();
    public Inventory GainedItemsInventory { get; private set; }
    /// <summary>
    /// Returns the first RootNode with that id, or null.
    /// </summary>
    public RootNode GetRootNodeWithId(int id)
    {
        return RootNodes.Find(x => x.Id == id);
    }

    /// <summary>
    /// Queues every registered trigger that is ready and starts the head of the queue. With 3
    /// registered and 2 ready, both are queued, the first starts now and the second after the first
    /// event ends. Returns whether anything was queued.
    /// </summary>
    public bool TryStartEndOfDayTextEvent()
    {
        bool anyEventWasQueued = false;
        for (int i = 0; i < _triggersToActivateAtEndOfDay.Count; i++)
        {
            ExpeditionTrigger trigger = _triggersToActivateAtEndOfDay[i];
            if (!trigger.ShouldBeActivatedAtEndOfDay()) continue;
            _viableTriggersToActivateAtEndOfDay.Add(trigger);
            anyEventWasQueued = true;
            SetNightChoicesAtEndOfTextEvent = true;
        }
        TryActivateViableTextEventAtEndOfDay();

        return anyEventWasQueued;
    }

    /// <summary>
    /// First in, first out: the head trigger starts with the selected character's action and is
    /// then removed.
    /// </summary>
    public bool TryActivateViableTextEventAtEndOfDay()
    {
        if (_viableTriggersToActivateAtEndOfDay.Count > 0)
        {
            _viableTriggersToActivateAtEndOfDay[0]
                .StartInteraction(StaticTagFinder.UnitsManager.SelectedCharacterAction, 0);
            _viableTriggersToActivateAtEndOfDay.RemoveAt(0);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called when a text event ends. While night choices are pending, the next queued event starts
    /// instead; only an empty queue starts night choices and clears the flag.
    /// </summary>
    public void TrySetNightChoicesModeAtEndOfTextEvent()
    {
        if (SetNightChoicesAtEndOfTextEvent && !TryActivateViableTextEventAtEndOfDay())
        {
            StaticTagFinder.NightChoicesManager.StartNightChoices();
            SetNightChoicesAtEndOfTextEvent = false;
        }
    }

    /// <summary>
    /// After a battle day, the first RootNode whose AutoactivateDayAfterBattle equals the last
    /// attack id starts with the selected character.
    /// </summary>
    public void TryActivateTextEventDayAfterBattle()
    {
        if (StaticTagFinder.BastionManager.WasBattleLastDay())
        {
            var textEventOnNextDay = RootNodes.Find(x => x.AutoactivateDayAfterBattle == StaticTagFinder.BastionManager.CurrentData.LastAttackId);
            if (textEventOnNextDay != null)
            {
                textEventOnNextDay.InitTextEventWithCharacter(new List<Character>() { StaticTagFinder.UnitsManager.SelectedCharacter });
            }
        }
    }

    /// <summary>
    /// Rebuilds from scratch. Entries that share an event id append to one node list. The event's
    /// nodes must be added before GetNodesWithIdForInTextEvent runs, because it looks them up in
    /// that list.
    /// </summary>
    public void InitData(List<TextEventBaseData> textEvents)
    {
        RootNodes.Clear();
        _textEventNodes.Clear();

        _textEvents = textEvents;
        for (int textEventCounter = 0; textEventCounter < textEvents.Count; textEventCounter++)
        {
            TextEventBaseData textEventData = textEvents[textEventCounter];

            //add textEventData.Id as key if not existing before, then add value.
            if (!_textEventNodes.ContainsKey(textEvents[textEventCounter].Id))
            {
                _textEventNodes.Add(textEventData.Id, new List<TextEventNode>());
            }

            for (int nodesCounter = 0; nodesCounter < textEventData.Nodes.Count; nodesCounter++)
            {
                TextEventNode newNode = new TextEventNode();
                newNode.InitData(textEventData.Nodes[nodesCounter], textEventData.Id);
                _textEventNodes[textEventData.Id].Add(newNode);
            }

            TextEventNode anyNode = new TextEventNode();
            anyNode.InitData(textEventData.AnyNodeData, textEventData.Id);
            // AnyNode's type is overwritten to Button whatever the data says.
            anyNode.NodeType = EventButtonType.Button;

            RootNode newRootNode = new RootNode();
            newRootNode.Init(textEventData, GetNodesWithIdForInTextEvent(textEventData.FirstNodeIds, textEventData.Id), anyNode);

            RootNodes.Add(newRootNode);
        }
    }

    /// <summary>
    /// Returns null for an unknown event id or node id; this is a linear scan over the event's
    /// nodes.
    /// </summary>
    public TextEventNode GetNodeWithId(int nodeId, int textEventId)
    {
        //because of textEventsTesting quality assurance and made-up events
        if (!_textEventNodes.ContainsKey(textEventId))
        {
            return null;
        }

        List<TextEventNode> eventNodes = _textEventNodes[textEventId];
        for (int i = 0; i < eventNodes.Count; i++)
        {
            if (eventNodes[i].Id == nodeId)
            {
                return eventNodes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps the list free of duplicates.
    /// </summary>
    public void RegisterTextEventToActivateAtEndOfDay(ExpeditionTrigger textEvent)
    {
        if (!_triggersToActivateAtEndOfDay.Contains(textEvent))
        {
            _triggersToActivateAtEndOfDay.Add(textEvent);
        }
    }

    public void UnregisterTextEventToActivateAtEndOfDay(ExpeditionTrigger textEvent)
    {
        if (_triggersToActivateAtEndOfDay.Contains(textEvent))
        {
            _triggersToActivateAtEndOfDay.Remove(textEvent);
        }
    }

    /// <summary>
    /// Keeps the order of nodeIds. Missing ids are logged and skipped, so the result can be
    /// shorter: ids [3, 9] with no node 9 give one node. An unknown event id throws
    /// KeyNotFoundException from the dictionary indexer.
    /// </summary>
    public List<TextEventNode> GetNodesWithIdForInTextEvent(List<int> nodeIds, int textEventId)
    {
        //get all nodes available for specific text event id
        var eventNodes = _textEventNodes[textEventId];
        List<TextEventNode> outputNodes = new List<TextEventNode>();

        //add node (need to find in order because scripts order might be unordered)
        for (int nodesFound = 0; nodesFound < nodeIds.Count; nodesFound++)
        {
            var nodeWithCondition = eventNodes.Find(x => x.Id == nodeIds[nodesFound]);
            if (nodeWithCondition != null)
            {
                outputNodes.Add(nodeWithCondition);
            }
            else
            {
                Debug.LogErrorFormat("Error while getting node id for generating output list! ID: ({0})", nodeIds[nodesFound]);
            }
        }

        return outputNodes;
    }

    #region TextEventRewardsInventory stuff
    /// <summary>
    /// Functions below are probably not used anymore. Consequences are being used to manage inventories nowadays.
    /// </summary>
    /// <param name="items"></param>
    public void AddGainedItems(List<ItemInfo> items)
    {
        // Creates the inventory on first use, then adds the items.
        TryInitGainedItemsInventory();
        GainedItemsInventory.AddItems(items);
    }

    /// <summary>
    /// Added once as a component on this GameObject, with 1000 slots and food rotting disabled.
    /// </summary>
    private void TryInitGainedItemsInventory()
    {
        if (GainedItemsInventory == null)
        {
            GainedItemsInventory = gameObject.AddComponent<Inventory>();
            GainedItemsInventory.Slots = 1000;
            GainedItemsInventory.DisableFoodRotting = true;
        }
    }

    public void ClearGainedItems()
    {
        // Does nothing if the inventory was never created.
        if (GainedItemsInventory != null)
        {
            GainedItemsInventory.Items.Clear();
        }
    }

    /// <summary>
    /// Functions below are probably not used anymore. Consequences are being used to manage inventories nowadays.
    /// </summary>
    /// <param name="removeItems"></param>
    public void TryRemoveFromGainedItems(List<ItemInfo> removeItems, ConsequenceInventoryType inventoryType)
    {
        // Null or empty input returns before the inventory is created.
        if (removeItems == null || removeItems.Count == 0)
        {
            return;
        }

        TryInitGainedItemsInventory();

        // Copies are passed to RemoveItems, not the caller's entries.
        var itemsToRemove = new List<ItemInfo>();
        for (int i = 0; i < removeItems.Count; i++)
        {
            itemsToRemove.Add(new ItemInfo(removeItems[i]));
        }

        List<ItemInfo> removedItems;
        GainedItemsInventory.RemoveItems(itemsToRemove, out removedItems);

        // Only the items actually taken out of the gained inventory are removed from the target.
        // An explicit inventory type wins; otherwise the current game mode picks the common
        // inventory or the scavenger's backpack.
        if (inventoryType == ConsequenceInventoryType.CommonInventory)
        {
            StaticTagFinder.CommonInventory.Inventory.RemoveItems(removedItems);
        }
        else if (inventoryType == ConsequenceInventoryType.Backpack)
        {
            if (StaticTagFinder.ScavengeManager.ScavengerCharacter != null)
            {
                StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.Backpack.RemoveItems(removedItems);
            }
        }
        //If there is no way it can know backpack or commoninventory then it will go with this defaulting gamemode way,
        //this is just to make it more compactible with old data such as Typing text events
        else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.COMMON_INVENTORY_USES))
        {
            Debug.Log("[Text event] Removing items from common inventory.");
            StaticTagFinder.CommonInventory.Inventory.RemoveItems(removedItems);
        }
        else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) &&
            StaticTagFinder.ScavengeManager.ScavengerCharacter != null)
        {
            Debug.Log("[Text event] Removing items from backpack.");
            StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.Backpack.RemoveItems(removedItems);
        }
    }
    #endregion
}
