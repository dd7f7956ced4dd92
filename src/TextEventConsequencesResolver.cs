/*
 * Applies a list of text-event consequences to the game, one entry at a time and in list order.
 * ResolveConsequences stores the acting character and root node in static fields, and the private
 * helpers read them while they run. ResolveConsequence picks a helper by consequence type, and
 * each helper changes state owned by a StaticTagFinder manager, a static flag, or intro data. Many
 * helpers check IntroController.IsIntro or a null manager first, so the same consequence can take
 * a different path during the intro than in the main loop.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TextEventConsequencesResolver
{
    /// <summary>
    /// Holds the root node of the call in progress; the AddTimeDelay case adds to its
    /// TotalTimeToAddOnTextEventEnd, so it must be set before any consequence is resolved.
    /// </summary>
    private static RootNode _rootNode;
    /// <summary>
    /// Holds the acting character of the call in progress. The statistics, alert and teleport
    /// helpers read it. Both fields keep their values after the call ends, until the next
    /// ResolveConsequences replaces them.
    /// </summary>
    private static Character _character;

    /// <summary>
    /// Entry point. It sets the shared static fields first, then resolves the consequences in list
    /// order. Order matters because later entries can undo earlier ones, such as a phase block
    /// after an end-phase flag.
    /// </summary>
    public static void ResolveConsequences(Character character, RootNode rootNode,
        List<NodeConsequence> consequences)
    {
        _character = character;
        _rootNode = rootNode;

        for (var i = 0; i < consequences.Count; i++)
        {
            ResolveConsequence(consequences[i]);
        }
    }

    /// <summary>
    /// Types not listed in the switch do nothing.
    /// </summary>
    private static void ResolveConsequence(NodeConsequence nodeConsequence)
    {
        switch (nodeConsequence.NodeConsequenceType)
        {
            case NodeConsequenceType.AddItems:
                AddItems(nodeConsequence.Items, nodeConsequence.ConsequenceInventoryType);
                break;
            case NodeConsequenceType.ModifyStatistics:
                ModifyCharacterStatistics(nodeConsequence.StatisticsChange);
                break;
            case NodeConsequenceType.AddTimeDelay:
                _rootNode.TotalTimeToAddOnTextEventEnd += nodeConsequence.TimeDelay;
                break;
            case NodeConsequenceType.RemoveItems:
                TryRemoveItems(nodeConsequence.Items, nodeConsequence.ConsequenceInventoryType);
                break;
            case NodeConsequenceType.AddTraderStack:
                TryAddTraderStack(nodeConsequence.TraderId, nodeConsequence.TraderStacksToAdd);
                break;
            case NodeConsequenceType.ChangeNightActionsStatus:
                ChangeNightActionStatuses(nodeConsequence.Statuses);
                break;
            case NodeConsequenceType.ChangeBastionStatus:
                ChangeBastionStatuses(nodeConsequence.Statuses);
                break;
            case NodeConsequenceType.EndCurrentPhase:
                SetEndCurrentPhaseFlag();
                break;
            case NodeConsequenceType.BastionSoldiersCount:
                TryChangeBastionSoldiersCount(nodeConsequence.Value, nodeConsequence.BastionDefenderState);
                break;
            case NodeConsequenceType.MoveToDestination:
                TryTeleportCharacter(nodeConsequence.MoveToDestinationObjectID);
                break;
            case NodeConsequenceType.MoveItemsToBastion:
                TryMoveBastionItems(nodeConsequence.BastionItems);
                break;
            case NodeConsequenceType.ChangeReconnaissanceLevel:
                TryChangeScoutingLevel(nodeConsequence.Value, nodeConsequence.IsFlatValue);
                break;
            case NodeConsequenceType.ChangeAlertLevel:
                TryChangeAlertLevel(nodeConsequence.Value, nodeConsequence.IsFlatValue);
                break;
            case NodeConsequenceType.UnlockNGPlusCharacter:
                TryUnlockNGPlusCharacters(nodeConsequence.RewardCharacters);
                break;
			
			case NodeConsequenceType.ChangeBastionMorale:
				TryChangeBastionMorale(nodeConsequence.Value);
				break;

			case NodeConsequenceType.AddGameSummaryNote:
				TryAddGameSummaryNote(nodeConsequence.Text, nodeConsequence.ImageName);
				break;
            case NodeConsequenceType.BlockCurrentPhaseEnding:
                BlockPhaseEnding();
                break;
        }
    }

    /// <summary>
    /// Blocks the current phase end in the core loop when one exists. With no core loop, it sets
    /// the intro's first-day block flag only while the intro is running.
    /// </summary>
    private static void BlockPhaseEnding()
    {
        if (StaticTagFinder.CoreLoop != null)
        {
            StaticTagFinder.CoreLoop.BlockCurrentPhaseEnd();
        }
        else if (IntroController.IsIntro)
        {
            IntroController.FirstDayEndPhaseBlocked = true;
        }
    }

    /// <summary>
    /// Undoes any phase block through the same core-loop-or-intro choice as BlockPhaseEnding, then
    /// asks RootNodeManager to end the phase when the text event ends. A later
    /// BlockCurrentPhaseEnding in the same list restores the block but leaves
    /// EndCurrentPhaseAtEndOfTextEvent set to true.
    /// </summary>
    private static void SetEndCurrentPhaseFlag()
    {
        if (StaticTagFinder.CoreLoop != null)
        {
            StaticTagFinder.CoreLoop.UnblockCurrentPhaseEnd();
        }
        else if (IntroController.IsIntro)
        {
            IntroController.FirstDayEndPhaseBlocked = false;
        }

        if (StaticTagFinder.RootNodeManager != null)
        {
            StaticTagFinder.RootNodeManager.EndCurrentPhaseAtEndOfTextEvent = true;
        }
    }

    /// <summary>
    /// A null list does nothing. During the intro, the items go straight into the intro game data's
    /// common inventory.
    /// </summary>
    private static void AddItems(List<ItemInfo> items, ConsequenceInventoryType inventoryType)
    {
        if (IntroController.IsIntro && items != null)
        {
            var data = StaticTagFinder.IntroController.GameData;
            var dataItems = data.GetItemsContainerWithTag(ItemContainerTag.CommonInventory).Items;
            for (int j = 0; j < items.Count; j++)
            {
                // Each item is wrapped in a RandomValue because the intro container stores that
                // type.
                dataItems.Add(new RandomValue(items[j]));
            }
        }
        else if (items != null && items.Count > 0)
        {
            // Outside the intro, BastionBoxInventory items go into the bastion box's before-send
            // inventory, and all other items are added to the root node manager's gained items.
            if(inventoryType == ConsequenceInventoryType.BastionBoxInventory)
            {
                StaticTagFinder.InteractiveObjectManager.BastionBox.BeforeSendInventory.AddItems(items);
            }
            else
            {
                StaticTagFinder.RootNodeManager.AddGainedItems(items);
            }
        }
    }

    /// <summary>
    /// During the intro, removal is passed to the intro controller, which removes the items on
    /// start. Otherwise RootNodeManager removes them from the gained items for the given inventory
    /// type. A null or empty list does nothing.
    /// </summary>
    private static void TryRemoveItems(List<ItemInfo> items, ConsequenceInventoryType inventoryType)
    {
        if (IntroController.IsIntro && items != null)
        {
            var data = StaticTagFinder.IntroController.GameData;

            StaticTagFinder.IntroController.AddItemsToRemoveOnStart(items);
        }
        else if (items != null && items.Count > 0)
        {
            StaticTagFinder.RootNodeManager.TryRemoveFromGainedItems(items, inventoryType);
        }
    }

    /// <summary>
    /// Sends the listed items from the character inventory for the current mode to the bastion.
    /// Entries with Id -3 or -2 are first replaced by concrete entries taken from the character's
    /// drinks or foods. If the mode has no character inventory, nothing happens.
    /// </summary>
    private static void TryMoveBastionItems(List<ItemInfo> items)
    {
        var characterInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        if (characterInventory != null)
        {
            var fromBastionInventory = StaticTagFinder.InteractiveObjectManager.BastionBox.BeforeSendInventory;
            var toBastionInventory = StaticTagFinder.InteractiveObjectManager.BastionBox.Inventory;
            var itemsToAddToFirstInventoryAfterMove = new List<ItemInfo>();

            var characterDrinks = new List<Item>();
            var characterFoods = new List<Item>();

            // FindConsumableItems fills both lists. The RemoveAll calls below keep only items
            // whose main component matches Food or Drink.
            characterInventory.FindConsumableItems(ref characterFoods, ref characterDrinks);
            
            // Each list is sorted with ItemComparer, and the loops below take items from the end
            // of the sorted list first.
            characterDrinks.Sort(new ItemComparer());
            characterFoods.Sort(new ItemComparer());

            characterFoods.RemoveAll((x) => x.MainComponent != ItemComponentType.Food);
            characterDrinks.RemoveAll((x) => x.MainComponent != ItemComponentType.Drink);

            // The loop removes entries from this new list, so the consequence's own Items list
            // stays unchanged.
            var listWithCopiedItems = new List<ItemInfo>();
            for (int i = 0; i < items.Count; i++)
            {
                listWithCopiedItems.Add(new ItemInfo(items[i]));
            }

            var count = listWithCopiedItems.Count;
            // Walks from the last index down, so removing the current entry does not shift any
            // entry still to be visited.
            while (count-- > 0)
            {
                var itemInfo = listWithCopiedItems[count];
                // Takes Amount units from the drinks, last first. Example: Amount 5 with drinks
                // holding 2 and 4 takes 4 from the last drink, leaving 1, then 1 from the other,
                // leaving 0, and stops. If the drinks run out first, less than Amount is sent.
                if (itemInfo.Id == -3)
                {
                    var amountLeftToSend = itemInfo.Amount;
                    var i = characterDrinks.Count;
                    while (i-- > 0)
                    {
                        var drink = characterDrinks[i];
                        var newAmount = Mathf.Clamp(amountLeftToSend, 0, drink.Amount);
                        var newItemInfo = new ItemInfo() { Id = drink.Id, Amount = newAmount };
                        amountLeftToSend -= newAmount;
                        itemsToAddToFirstInventoryAfterMove.Add(newItemInfo);
                        if (amountLeftToSend <= 0)
                        {
                            break;
                        }
                    }
                    // The -3 entry is removed here, and the concrete drink entries built above are
                    // added back after the loop.
                    listWithCopiedItems.Remove(itemInfo);
                }
                else if (itemInfo.Id == -2)
                {
                    var amountLeftToSend = itemInfo.Amount;
                    var i = characterFoods.Count;
                    while (i-- > 0)
                    {
                        var food = characterFoods[i];
                        var newAmount = Mathf.Clamp(amountLeftToSend, 0, food.Amount);
                        var newItemInfo = new ItemInfo() { Id = food.Id, Amount = newAmount };
                        amountLeftToSend -= newAmount;
                        itemsToAddToFirstInventoryAfterMove.Add(newItemInfo);
                        if (amountLeftToSend <= 0)
                        {
                            break;
                        }
                    }
                    listWithCopiedItems.Remove(itemInfo);
                }
            }

            listWithCopiedItems.AddRange(itemsToAddToFirstInventoryAfterMove);

            // Moves the items from the character into the before-send inventory, then moves
            // everything from there into the bastion box inventory.
            characterInventory.MoveItemsToAnotherInventory(listWithCopiedItems, fromBastionInventory);
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(fromBastionInventory, toBastionInventory);

            // Records a copy of each item now in the bastion box inventory as sent today, before
            // ApplyBastionBox runs.
            var itemsToAdd = new List<ItemInfo>();
            for (int i = 0; i < toBastionInventory.Items.Count; i++)
            {
                itemsToAdd.Add(new ItemInfo(toBastionInventory.Items[i]));
            }

            StaticTagFinder.BastionManager.AddItemsSentToday(itemsToAdd);
			StaticTagFinder.BastionManager.ApplyBastionBox();
			// Whatever ApplyBastionBox leaves in the bastion box inventory goes back to the
			// character. The concrete food and drink entries picked above are then removed from
			// the character inventory.
			StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(toBastionInventory, characterInventory);

            characterInventory.RemoveItems(itemsToAddToFirstInventoryAfterMove);
        }
    }

    /// <summary>
    /// During the intro, the intro controller applies the changes. Otherwise they go to the active
    /// or named characters. The dead-character list filled here is not read afterwards.
    /// </summary>
    private static void ModifyCharacterStatistics(List<CharacterStatisticChange> statisticChanges)
    {
        if (IntroController.IsIntro)
        {
            StaticTagFinder.IntroController.TryApplyCharacterChanges(statisticChanges);
        }
        else
        {
            List<Character> deadCharacters;
            ApplyCharacterChanges (statisticChanges, out deadCharacters);
        }
    }

    /// <summary>
    /// Changes nothing unless an acting character is set and at least one PlayableAndActor
    /// character exists. After the changes, it collects every character in that list that is no
    /// longer alive.
    /// </summary>
    private static void ApplyCharacterChanges (List<CharacterStatisticChange> statisticChanges, out List<Character> deadCharacters)
    {
        var characters = StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.PlayableAndActor);
        deadCharacters = new List<Character>();

        if (_character != null && characters.Count > 0)
        {
            TryChangeCharacterStatistics(statisticChanges);
            for (int i = 0; i < characters.Count; i++)
            {
                if (!characters[i].IsAlive)
                {
                    deadCharacters.Add(characters[i]);
                }
            }
        }
    }

    /// <summary>
    /// Each change targets either the acting character or the character with CharacterId. A live
    /// character with that id is preferred over a spawner's character data. If neither is found,
    /// only a warning is logged.
    /// </summary>
    private static void TryChangeCharacterStatistics(List<CharacterStatisticChange> statisticChanges)
    {
        for (int i = 0; i < statisticChanges.Count; i++)
        {
            var statChange = statisticChanges[i];
            if (statChange.ActiveCharacter)
            {
                for (int k = 0; k < statChange.StatisticsToChange.Count; k++)
                {
                    // Every stat in the change is applied with the same fixed arguments: false,
                    // 1f, false.
                    _character.Statistics.ChangeCharacterBaseStat(statChange.StatisticsToChange[k], false, 1f, false);
                }
            }
            else
            {
                var characters = StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.All);
                var characterThatIsNotSelected = characters.Find(x => x.Id == statChange.CharacterId);
                var charSpawner = StaticTagFinder.InteractiveObjectManager.CharacterSpawners.Find(x => x.CharData.Id == statChange.CharacterId);

                if (characterThatIsNotSelected != null)
                {
                    for (int k = 0; k < statChange.StatisticsToChange.Count; k++)
                    {
                        characterThatIsNotSelected.Statistics.ChangeCharacterBaseStat(
                            statChange.StatisticsToChange[k], false, 1f, false);
                    }
                }
                else if (charSpawner != null)
                {
                    for (int k = 0; k < statChange.StatisticsToChange.Count; k++)
                    {
                        // If no spawned character matches, the change is stored in the spawner's
                        // data for that character instead.
                        charSpawner.CharData.ModifyStatisticOnTextEventConsequence(statChange.StatisticsToChange[k]);
                    }
                }
                else
                {
                    Debug.LogWarning("Can't find char char with id " + statChange.CharacterId);
                }
            }
        }
    }

	/// <summary>
	/// Passes the value, which may be negative, to the current bastion data's morale change.
	/// </summary>
	private static void TryChangeBastionMorale(int value)
	{		
		StaticTagFinder.BastionManager.CurrentData.ChangeMorale(value);
	}

    /// <summary>
    /// For each id, marks the character unlocked in the database and records it, cast to int, as
    /// unlocked this session in the game summary.
    /// </summary>
    private static void TryUnlockNGPlusCharacters(List<uint> characters)
    {
        for (int i = 0; i < characters.Count; i++)
        {
            StaticTagFinder.CharactersDatabase.CharacterUnlocked(characters[i]);
            StaticTagFinder.GameSummaryManager.TryAddNgPlusCharacterUnlockedThisSession((int)(characters[i]));
        }
    }

    /// <summary>
    /// An objectId of -1, or an id with no destination object, leaves the character where it is.
    /// </summary>
    private static void TryTeleportCharacter(int objectId)
    {
        if (objectId != -1)
        {
            var destinationObject = StaticTagFinder.InteractiveObjectManager.GetDestinationObjectWithId(objectId);
            if (destinationObject != null)
            {
                // Snaps the destination to the nearest navmesh point. It clears the agent's path
                // before Warp, then sets the destination to the character's new position, so the
                // agent does not keep walking toward its old target.
                var destination = NavmeshController.GetClosestPoint(destinationObject.transform.position);
                _character.Action.NavMeshAgent.ResetPath();
                _character.Action.NavMeshAgent.Warp(destination);
                NavmeshController.SetDestinationIfDifferent(
                    _character.transform.position, _character.Action.NavMeshAgent);
            }
        }
    }

    /// <summary>
    /// Reads slots 0 to 3 as bastion, armament, fortifications and victualling, so the list must
    /// hold at least four entries. A status other than Lock or Unlock leaves that slot as it is.
    /// </summary>
    private static void ChangeBastionStatuses(List<StatusState> statuses)
    {
        if (statuses[0] == StatusState.Lock)
        {
            Debug.Log("[Text event] Bastion disabled.");
			BastionManager.IsBastionUnlocked = false;
        }
        else if (statuses[0] == StatusState.Unlock)
        {
            Debug.Log("[Text event] Bastion enabled.");
			// When a BastionManager instance exists, unlocking goes through its UnlockBastion
			// method. Without one, only the static flag is set.
			if (StaticTagFinder.BastionManager != null)
			{
				StaticTagFinder.BastionManager.UnlockBastion();
			}
			else
			{
				BastionManager.IsBastionUnlocked = true;
			}
        }

		if (statuses[1] == StatusState.Lock)
		{
			BastionManager.IsArmamentUnlocked = false;
			Debug.Log("[Text event] Armament disabled.");
		}
		else if (statuses[1] == StatusState.Unlock)
		{
			Debug.Log("[Text event] Armament enabled.");
			if (StaticTagFinder.BastionManager != null)
			{
				BastionManager.IsArmamentUnlocked = true;
			}
			else
			{
				BastionManager.IsArmamentUnlocked = true;
			}
		}

		if (statuses[2] == StatusState.Lock)
		{
			Debug.Log("[Text event] Fortifications disabled.");
			BastionManager.FortificationsUnlocked = false;
		}
		else if (statuses[2] == StatusState.Unlock)
		{
			Debug.Log("[Text event] Fortifications enabled.");
			if (StaticTagFinder.BastionManager != null)
			{
				StaticTagFinder.BastionManager.UnlockFortifications();
				BastionManager.FortificationsUnlocked = true;
			}
			else
			{
				BastionManager.FortificationsUnlocked = true;
			}
		}

        if (statuses[3] == StatusState.Lock)
        {
			Debug.Log("[Text event] Victualling disabled.");
			BastionManager.VictuallingUnlocked = false;
		}
        else if (statuses[3] == StatusState.Unlock)
        {
			Debug.Log("[Text event] Victualling enabled.");
			if (StaticTagFinder.BastionManager != null)
			{
				StaticTagFinder.BastionManager.UnlockVictualling();
				BastionManager.VictuallingUnlocked = true;
			}
			else
			{
				BastionManager.VictuallingUnlocked = true;
			}
		}
    }

    /// <summary>
    /// Does nothing without an acting character. The district is taken from the character's current
    /// position. A flat value sets the alert level there, and otherwise the value is added as a
    /// change.
    /// </summary>
    private static void TryChangeAlertLevel(int value, bool isFlatValue)
    {
        if (_character != null)
        {
            var district = StaticTagFinder.SplatMapManager.GetDistrictForPosition(
                _character.transform.position);
            if (isFlatValue)
            {
                StaticTagFinder.AlertManager.SetAlertLevelOnTextEventConsequence(value, district);
            }
            else
            {
                StaticTagFinder.AlertManager.ChangeAlertLevelOnTextEventConsequence(value, district);
            }
        }
    }

    /// <summary>
    /// Refused during the intro with a warning. The result is clamped at zero. Example: level 2
    /// with a relative value of -5 gives Clamp(-3, 0, int.MaxValue) = 0.
    /// </summary>
    private static void TryChangeScoutingLevel(int value, bool isFlatValue)
    {
        if (IntroController.IsIntro)
        {
            Debug.LogWarning("Can't change scouting level in intro");
            return;
        }

        var data = StaticTagFinder.BastionManager.CurrentData;
        if (isFlatValue)
        {
            data.ScoutingLevel = Mathf.Clamp(value, 0, int.MaxValue);
        }
        else
        {
            data.ScoutingLevel = Mathf.Clamp(data.ScoutingLevel + value, 0, int.MaxValue);
        }

        // Reaching level 4 or more adds the scouting achievement. The change event fires
        // afterwards in every case.
        if(data.ScoutingLevel >= 4)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_SCOUTING_MAX);
        }

        StaticTagFinder.BastionManager.CallOnScoutingLevelChanged();
    }

    private static void TrySkipDay()
    {
        StaticTagFinder.RootNodeManager.EndCurrentPhaseAtEndOfTextEvent = true;
    }

    /// <summary>
    /// Does nothing in the siege editor or for a zero value. During the intro, the value is added
    /// to the start-of-game adjustment for the matching defender state.
    /// </summary>
    private static void TryChangeBastionSoldiersCount(int value, BastionDefenderState state)
    {
        if (SiegeEditorMainController.IsEditor) return;

        if(value == 0) {
            return;
        }

        if (IntroController.IsIntro)
        {
            if (state == BastionDefenderState.Healthy)
            {
                BastionManager.SoldiersCountChangeAtStart += value;
            }
            else if (state == BastionDefenderState.Wounded)
            {
                BastionManager.WoundedSoldiersCountChangeAtStart += value;
            }
            else if (state == BastionDefenderState.Sick)
            {
                BastionManager.SickSoldiersCountChangeAtStart += value;
            }
        }
        else
        {
            // A single consequence with Chance 100. Each branch sets one count on it, applies it,
            // and resets that count to zero.
            var consequences = new[] { new BastionDefenderConsequence() { Chance = 100 } };
            if (state == BastionDefenderState.Healthy)
            {
                // Healthy: a positive value adds defenders. A negative value kills them, for
                // example -3 gives DeadDefenders = 3.
                if (value > 0)
                {
                    StaticTagFinder.BastionManager.AddHealthyDefenders(value);

                    // In SCAVENGE mode the notification is queued for the start of the next day.
                    // In other modes it is shown at once.
                    if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
                    {
                        StaticTagFinder.UiNotificationsManager.TryAddNotificationOnStartNewDay(
                            NotificationType.BastionNewSoldiers);
                    }
                    else
                    {
                        StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionNewSoldiers);
                    }
                }
                else
                {
                    consequences[0].DeadDefenders = -value;
                    StaticTagFinder.BastionManager.ApplyDefendersConsequences(consequences, null);
                    consequences[0].DeadDefenders = 0;
                }
            }
            if (state == BastionDefenderState.Wounded)
            {
                // Wounded: a negative value instantly heals that many wounded defenders, and a
                // positive value wounds that many defenders and notifies.
                if (value < 0)
                {
                    StaticTagFinder.BastionManager.InstantHealWoundedOrSickDefenders(
                        -value, BastionDefenderState.Wounded);
                }
                else if (value > 0)
                {
                    consequences[0].WoundedDefenders = value;
                    StaticTagFinder.BastionManager.ApplyDefendersConsequences(consequences, null);
                    consequences[0].WoundedDefenders = 0;

                    if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
                    {
                        StaticTagFinder.UiNotificationsManager.TryAddNotificationOnStartNewDay(
                            NotificationType.BastionSoldiersWoundedTextEvent);
                    }
                    else
                    {
                        StaticTagFinder.UiNotificationsManager.TryAddNewNotification(
                            NotificationType.BastionSoldiersWoundedTextEvent);
                    }
                }
            }
            if (state == BastionDefenderState.Sick)
            {
                // Sick: same rule as wounded. A negative value heals that many at once, and a
                // positive value makes that many sick and notifies.
                if (value < 0)
                {
                    StaticTagFinder.BastionManager.InstantHealWoundedOrSickDefenders(
                        -value, BastionDefenderState.Sick);
                }
                else if (value > 0)
                {
                    consequences[0].SickDefenders = value;
                    StaticTagFinder.BastionManager.ApplyDefendersConsequences(consequences, null);
                    consequences[0].SickDefenders = 0;

                    if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
                    {
                        StaticTagFinder.UiNotificationsManager.TryAddNotificationOnStartNewDay(
                            NotificationType.BastionSoldiersSickTextEvent);
                    }
                    else
                    {
                        StaticTagFinder.UiNotificationsManager.TryAddNewNotification(
                            NotificationType.BastionSoldiersSickTextEvent);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slot 0 controls sleeping on the ground and slot 1 controls scouting, so the list must hold
    /// at least two entries. Other statuses leave the flag as it is.
    /// </summary>
    private static void ChangeNightActionStatuses(List<StatusState> statuses)
    {
        if (statuses[0] == StatusState.Lock)
        {
            Debug.Log("[Text event] Sleep on ground disabled.");
            NightChoicesManager.EnabledSleepingOnGround = false;
        }
        else if (statuses[0] == StatusState.Unlock)
        {
            Debug.Log("[Text event] Sleep on ground enabled.");
            NightChoicesManager.EnabledSleepingOnGround = true;
        }

        if (statuses[1] == StatusState.Lock)
        {
            Debug.Log("[Text event] Scouting disabled.");
            NightChoicesManager.EnabledScouting = false;
        }
        else if (statuses[1] == StatusState.Unlock)
        {
            Debug.Log("[Text event] Scouting enabled.");
            NightChoicesManager.EnabledScouting = true;
        }
    }

    /// <summary>
    /// A traderId of -1, or an id that matches no trader, does nothing. Otherwise each stack is
    /// offered to the trader in list order.
    /// </summary>
    private static void TryAddTraderStack(int traderId, List<int> traderStacks)
    {
        if (traderId != -1)
        {
            var trader = StaticTagFinder.TradeManager.Traders.Find(x => x.TraderData.Id == traderId);
            if (trader != null)
            {
                for (int i = 0; i < traderStacks.Count; i++)
                {
                    trader.TryAddStack(traderStacks[i]);
                }
            }
        }
    }

	/// <summary>
	/// The text is stored as a text tag on the end-game note, together with the image name.
	/// </summary>
	private static void TryAddGameSummaryNote(string text, string imageName)
	{
		var newNote = new EndGameNoteData()
		{
			ImageName = imageName,
			TextTag = text
		};
		UiManager.Instance.UiEndGame.AddEndGameNote(newNote);
	}
}
