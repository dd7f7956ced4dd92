/*
 * Decides the fate of playable characters whose long-term morale is -6 or lower. Each one that
 * passes a chance roll either dies as a suicide at a set place or runs away from base, and a
 * runaway may steal from the common inventory. Both outcomes change every character's morale by an
 * amount taken from the character's perks.
 */
using System.Collections.Generic;
using UnityEngine;

public class LowMoraleEvent : MonoBehaviour
{

    public Transform PlaceToSuicide;

    /// <summary>
    /// Read fresh from the manager on each access rather than cached.
    /// </summary>
    private List<Character> _characters
    {
        get { return StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.Playable); }
    }

    void Start()
    {
    }


    void CheckAllCharactersMorale()
    {
        for (int i = _characters.Count - 1; i >= 0; i--)
        {
            Character character = _characters[i];
            if (IsMoraleLowEnough(character.Statistics))
            {
                // Each low-morale character has an even chance of either outcome.
                if (Random.Range(0, 2) == 0)
                {
                    Suicide(character);
                }
                else
                {
                    RunFromBase(character);
                }
            }
        }
    }


    /// <summary>
    /// Morale above -6 never qualifies. Below that, chance = (|morale| - 6) * 2.5 + 1 is compared
    /// with an integer roll from 0 to 9. Example: morale -8 gives 2 * 2.5 + 1 = 6, so rolls 0–6
    /// pass, 7 times in 10.
    /// </summary>
    bool IsMoraleLowEnough(CharacterStatistics characterStats)
    {
        if (characterStats.LongTermMorale > -6f)
        {
            return false;
        }
        float multiplier = (Mathf.Abs(characterStats.LongTermMorale) - 6f);
        float chance = multiplier * 2.5f + 1f;
        return Random.Range(0, 10) <= chance;
    }

    /// <summary>
    /// The body is warped to PlaceToSuicide before the kill.
    /// </summary>
    void Suicide(Character character)
    {
        character.Action.NavMeshAgent.Warp(PlaceToSuicide.position);
        character.Kill(DeathType.Suicide, NotificationType.DeathKilled, true);
        character.CharacterSuicided = true;
        StaticTagFinder.CharactersManager.ChangeAllCharactersMorale(CharacterMoraleChangeReason.AfterSuicide, character.CharacterPerksModifier.SuicideMoraleChange);
    }

    void RunFromBase(Character character)
    {
        character.CharacterRunAway = true;
        character.Kill(DeathType.Suicide, NotificationType.DeathKilled, true);
        StaticTagFinder.CharactersManager.ChangeAllCharactersMorale(CharacterMoraleChangeReason.RunAway, character.CharacterPerksModifier.RunAwayMoraleChange);
        // Rolls 0–8 out of 0–9 mean theft happens 9 times in 10.
        bool isCharacterStealing = Random.Range(0, 10) <= 8;

        if (isCharacterStealing)
        {
            StealItems(character);
        }

        StartCoroutine(character.HideCharacterBody());
    }

    /// <summary>
    /// Takes one or two items (Random.Range(1, 3)) at random from the consumables, with healing
    /// items put at the front when the thief is wounded. It stops early once the pool is empty.
    /// </summary>
    void StealItems(Character whoSteal)
    {
        Inventory inventory = StaticTagFinder.CommonInventory.Inventory;
        List<Item> items = new List<Item>();
        int howMuchItemsStole = Random.Range(1, 3);
        inventory.FindConsumableItems(ref items, ref items);

        Statistics healthStatistics = whoSteal.Statistics.GetHealthStatistics();
        if (healthStatistics == Statistics.Wounds1 || healthStatistics == Statistics.Wounds2 ||
            healthStatistics == Statistics.Wounds3 || healthStatistics == Statistics.Wounds4)
        {
            items.InsertRange(0, inventory.GetAllItemsWithComponent(ItemComponentType.HealWounds, true, false));
        }

        for (int i = 0; i < howMuchItemsStole; i++)
        {
            if (i >= items.Count)
            {
                break;
            }
            int randomElement = Random.Range(0, items.Count);
            Item itemToStole = items[randomElement];
            items.RemoveAt(randomElement);
            itemToStole.InInventory.RemoveOneItem(itemToStole);
            Debug.Log(itemToStole + " " + itemToStole.InInventory);
        }
    }
}
