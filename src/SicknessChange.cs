/*
 * Runs the daily sickness step on Health. The last scavenger is skipped if they lost health on
 * that scavenge. Otherwise the level is taken from Health before any change. The rolled change is
 * applied while the character lives, and biography notes follow very-sick transitions. A worsening
 * level triggers speech or a notification, the old and new levels are recorded, and reaching the
 * top health band triggers a notification. Heal item quality is judged by the sickness-specific
 * database checks.
 */
using System.Xml.Serialization;
using UnityEngine;


public class SicknessChange : HealthChangesBase
{
    public void NewDaySicknessChange(Character character)
    {
        if (StaticTagFinder.ScavengeManager.LastScavengerCharacter == character && StaticTagFinder.ScavengeManager.GotHealthLossLastScavenge)
            return;

        bool isVerySick = false;
        int before = character.Statistics.Health;

        // The level comes from Health before today's change, so SickLevel stored below reflects
        // the start-of-day value. DaysDyingFromDisease is passed by reference and reset in every
        // band above Critical.
        StatisticLevels level = GetLevel(character.Statistics.Health, ref isVerySick, ref character.Statistics.DaysDyingFromDisease);            
        character.Statistics.IsVerySick = isVerySick;

        int sicknessChange = CalculateChange(character, level, "NewDaySicknessChange");


        if(character.IsAlive)           //Death
        {
            character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.Health, sicknessChange), false);

            // Checked again because the health change itself can kill the character.
            if (character.IsAlive)
            {
                AddBiographyEntry(character);
            }
        }


        // Higher enum values are worse bands. The comparison uses the old SickLevel, which is
        // overwritten only afterwards.
        if (level > character.Statistics.SickLevel && character.IsAlive)             //We do not diagnose the characters  when they are well
        {
            if(character.Statistics.SickLevel <= StatisticLevels.Good)        ///Become sick for the first time
            {
                var speech = new SpeechInfo(Situation.Sick_NotSpeechable, SpeechType.WhatToDo, character.NameTag);
                StaticTagFinder.SpeechManager.AddSpeech(speech, false);
            }
            else                                                ///Become worse than (Low, Medium, Bad, Critical, VeryCritical)
            {
                StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.SickDefault, character.transform, character, null);

                var speech = new SpeechInfo(Situation.FeelingWorse_NotSpeechable, SpeechType.WhatToDo, character.NameTag);
                StaticTagFinder.SpeechManager.AddSpeech(speech, false);
            }                        
        }

        // The old level must be saved before SickLevel is overwritten.
        character.Statistics.LastSickLevel = character.Statistics.SickLevel;
        character.Statistics.SickLevel = level;

        // Compares Health before and after the change to detect reaching the top band.
        TryAddNotification(character, before, character.Statistics.Health);
    }

    protected override bool IsItemGoodQuality(int id)
    {
        return StaticTagFinder.ItemDatabase.IsItemGoodHealSicknessQuality(id);
    }

    protected override bool IsItemPoorQuality(int id)
    {
        return StaticTagFinder.ItemDatabase.IsItemBadHealSicknessQuality(id);
    }

    /// <summary>
    /// WasVerySick makes each note fire once per transition: VerySick on reaching Sickness3 or
    /// worse, SicknessEnds on dropping below it.
    /// </summary>
    void AddBiographyEntry(Character character)
    {
        var level = character.Statistics.GetHealthStatistics();
        if (character.Statistics.WasVerySick && level < Statistics.Sickness3) //Visibility level VeryBad1
        {
            character.Statistics.WasVerySick = false;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.SicknessEnds, character);
        }
        else if (level >= Statistics.Sickness3 && !character.Statistics.WasVerySick) //Visibility level VeryBad1
        {
            character.Statistics.WasVerySick = true;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.VerySick, character);
            StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendVerySick, character);
        }
    }
}
