/*
 * Applies the timed hunger, thirst and fatigue changes to playable characters and runs their
 * new-day update. Start builds twelve fixed Statistic deltas from EventConstants and registers
 * three core-loop callbacks: one hourly and two new-day callbacks at different priorities. Each
 * hour the noon, afternoon or evening deltas are applied when the castle hour matches; the morning
 * deltas run only in the new-day callback. That callback also does morale averaging, then runs the
 * assigned SicknessChange and WoundChange components, then resets the per-day flags, and finally
 * checks morale for biography notes. The other new-day callback empties every character's applied
 * heal items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


//for camping status and tile action neutral
public class BaseStatisticChange : MonoBehaviour
{

    /// <summary>
    /// A static fatigue delta of -99, shared with other components instead of being built per
    /// instance.
    /// </summary>
    public static readonly Statistic ScavengeExceededTimeStatChange = new Statistic(BaseStats.Fatigue, -99); //uzywane w scavengemanager.

    /// <summary>
    /// These must be assigned before the first new day, because ChangeStatisticsOnDayStarted calls
    /// both of them without a null check.
    /// </summary>
    public SicknessChange SicknessChange;
    public WoundChange WoundChange;

    /// <summary>
    /// These deltas stay null until Start runs. After that, the same objects are reused for every
    /// character on every day.
    /// </summary>
    Statistic _morningHungerChange;
    Statistic _morningThirstChange;
    Statistic _morningFatigueChange;

    Statistic _noonHungerChange;
    Statistic _noonThirstChange;
    Statistic _noonFatigueChange;

    Statistic _afternoonHungerChange;
    Statistic _afternoonThirstChange;
    Statistic _afternoonFatigueChange;

    Statistic _eveningHungerChange;
    Statistic _eveningThirstChange;
    Statistic _eveningFatigueChange;


    void Start()
    {
        //morning hour
        _morningHungerChange = new Statistic(BaseStats.Hunger, EventConstants.MorningHungerChange);
        _morningThirstChange = new Statistic(BaseStats.Thirst, EventConstants.MorningThirstChange);
        _morningFatigueChange = new Statistic(BaseStats.Fatigue, EventConstants.MorningFatigueChange);

        //noon hour
        _noonHungerChange = new Statistic(BaseStats.Hunger, EventConstants.NoonHungerChange);
        _noonThirstChange = new Statistic(BaseStats.Thirst, EventConstants.NoonThirstChange);
        _noonFatigueChange = new Statistic(BaseStats.Fatigue, EventConstants.NoonFatigueChange);

        //afternoon hour
        _afternoonHungerChange = new Statistic(BaseStats.Hunger, EventConstants.AfternoonHungerChange);
        _afternoonThirstChange = new Statistic(BaseStats.Thirst, EventConstants.AfternoonThirstChange);
        _afternoonFatigueChange = new Statistic(BaseStats.Fatigue, EventConstants.AfternoonFatigueChange);

        //evening hour
        _eveningHungerChange = new Statistic(BaseStats.Hunger, EventConstants.EveningHungerChange);
        _eveningThirstChange = new Statistic(BaseStats.Thirst, EventConstants.EveningThirstChange);
        _eveningFatigueChange = new Statistic(BaseStats.Fatigue, EventConstants.EveningFatigueChange);

        // Registration comes after all deltas are built, so no callback can run with a null delta.
        StaticTagFinder.CoreLoop.RegisterHourAction(TryChangeStatistics);

        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.BetweenNormalAndLow, ChangeStatisticsOnDayStarted);
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.BetweenLowAndVeryLow, ClearAppliedHealItems);
    }

    /// <summary>
    /// The else-if chain applies at most one set per hour. If two hour constants were equal, only
    /// the first matching set would run. For example, if the hour equals NoonStatChangeHour, each
    /// character gets the three noon deltas once.
    /// </summary>
    private void TryChangeStatistics()
    {
        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();  //to nie trzeba być clonowana lista, to nie będzie zmieniana w StaticTagFinder.
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            int hour = Castle.Hour;
            Character playableCharacter = playableCharacters[i];

            if (hour == EventConstants.NoonStatChangeHour)                       //zmiana baseStats w poszczegolnych godzinach
                NoonStatsChange(playableCharacter.Statistics);
            else if (hour == EventConstants.AfternoonStatChangeHour)
                AfternoonStatsChange(playableCharacter.Statistics);
            else if (hour == EventConstants.EveningStatChangeHour)
                EveningStatsChange(playableCharacter.Statistics);
        }
    }

    void ChangeStatisticsOnDayStarted()
    {
        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();  //to nie trzeba być clonowana lista, to nie będzie zmieniana w StaticTagFinder.
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            var character = playableCharacters[i];
            // Characters gained through scavenging are skipped for this whole new day: no morning
            // deltas, morale step, sickness, wounds or flag reset.
            if(!StaticTagFinder.ScavengeManager.GainedCharacters.Contains(character))
            {
                MorningStatsChange(character.Statistics); //Morning stats change determines whether a character slept enough, and the change may cause morale and longterm morale changes, so the morning stat change must go first 
                StandardStatsChange(character); //Calls registered events
                SicknessChange.NewDaySicknessChange(character); //New day sickness must go after morning statistic change, because it uses CharacterStatistics.SleepType
                WoundChange.NewDayWoundChange(character); //New day wound must go after morning statistic change, because it uses CharacterStatistics.SleepType
                ZeroTakenThings(character);
            }
        }
        // The list is cleared only after the loop, so every Contains check above sees the full
        // list. Those characters are then processed normally from the next day.
        StaticTagFinder.ScavengeManager.GainedCharacters.Clear();
        // This runs after every character's morale has been updated, so it sees the new-day
        // values.
        CheckStatisticValues();
    }

    /// <summary>
    /// This resets the heal items that HealthChangesBase.CalculateChange reads to choose heal
    /// quality.
    /// </summary>
    void ClearAppliedHealItems()
    {
        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            Character character = playableCharacters[i];
            character.HealItemsApplied.Clear();
        }
    }

    void ZeroTakenThings(Character character) // we use that while camping
    {
        character.TakenHerbalMedicine = false;
        character.TakenMedicine = false;
        character.SleptEnoughHours = false;
    }

    /// <summary>
    /// Morale is averaged before the state-changed event fires, so listeners see the updated
    /// values.
    /// </summary>
    void StandardStatsChange(Character character)
    {
        CharacterStatistics characterStatistic;

        characterStatistic = character.Statistics;
        MoraleChange(characterStatistic);
        characterStatistic.Character.CallOnCharacterStateChanged();
    }

    void MorningStatsChange(CharacterStatistics characterStatictic)
    {
        characterStatictic.ChangeCharacterBaseStat(_morningHungerChange, true);
        characterStatictic.ChangeCharacterBaseStat(_morningThirstChange, true);
        characterStatictic.ChangeCharacterBaseStat(_morningFatigueChange, true);
    }

    void NoonStatsChange(CharacterStatistics characterStatictic)
    {
        characterStatictic.ChangeCharacterBaseStat(_noonHungerChange, true);
        characterStatictic.ChangeCharacterBaseStat(_noonThirstChange, true);
        characterStatictic.ChangeCharacterBaseStat(_noonFatigueChange, true);
    }

    void AfternoonStatsChange(CharacterStatistics characterStatictic)
    {
        characterStatictic.ChangeCharacterBaseStat(_afternoonHungerChange, true);
        characterStatictic.ChangeCharacterBaseStat(_afternoonThirstChange, true);
        characterStatictic.ChangeCharacterBaseStat(_afternoonFatigueChange, true);
    }
    void EveningStatsChange(CharacterStatistics characterStatictic)
    {
        characterStatictic.ChangeCharacterBaseStat(_eveningHungerChange, true);
        characterStatictic.ChangeCharacterBaseStat(_eveningThirstChange, true);
        characterStatictic.ChangeCharacterBaseStat(_eveningFatigueChange, true);
    }

    /// <summary>
    /// Does the same morale step and notification as StandardStatsChange, but takes the statistics
    /// object directly.
    /// </summary>
    void StandardStatsChangeForWounded(CharacterStatistics characterStatictic)
    {
        MoraleChange(characterStatictic);
        characterStatictic.Character.CallOnCharacterStateChanged();
    }


    /// <summary>
    /// The two deltas are equal and opposite, so LongTermMorale plus Morale is unchanged. Example:
    /// LongTermMorale 4 and Morale -2 give a target of 2 + (-1) = 1, a long-term delta of -3 and a
    /// morale delta of +3. If the stat change adds the quantities as given, both values end at 1.
    /// </summary>
    void MoraleChange(CharacterStatistics characterStatictic)  //zmiana wygląda następująco: Zmiana longTermMorale nastepuje do polowy longTermMorale plus polowy morale. zatem jesli longTermMorale bedzie wynosilo do tej pory 0 a morale bedzie miało -4 to zmiana wyniesie (-0 + -4)/2=-2. nastepnie zmiana morale bedzie wynosiła tyle samo ale przeciwną wartość
    {
        Statistic longTermMoraleStatistic = new Statistic(BaseStats.LongTermMorale, -(characterStatictic.LongTermMorale - ((characterStatictic.LongTermMorale * 0.5f) + (characterStatictic.Morale * 0.5f))));
        Statistic moraleStatistic = new Statistic(BaseStats.Morale, -longTermMoraleStatistic.Quantity);
        float probeValue = 0f;

        characterStatictic.ChangeCharacterBaseStat(longTermMoraleStatistic, true);
        characterStatictic.ChangeCharacterBaseStat(moraleStatistic, true);

        if (characterStatictic.LongTermMorale > OtherConstants.HighLongTermMorale)
        {
            probeValue = -0.5f;
        }
        else if (characterStatictic.LongTermMorale <= -0.5f)
        {
            probeValue = 0.5f;
        }
    }

    /// <summary>
    /// No flag is kept here, so while a character stays at Sadness3 or Sadness4 the VerySad and
    /// FriendVerySad notes are added again on every new day.
    /// </summary>
    void CheckStatisticValues()
    {
        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            Character character = playableCharacters[i];
            var moraleStatistic = character.Statistics.GetMoraleStatistics();
            if (moraleStatistic == Statistics.Sadness3 || moraleStatistic == Statistics.Sadness4)
            {
                StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.VerySad, character);
                StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendVerySad, character);
            }
        }
    }
}
