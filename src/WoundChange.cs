/*
 * Runs the daily wound step on HitPoints, in the same way SicknessChange works on Health. The last
 * scavenger is skipped if they were wounded on that scavenge. The level is taken from HitPoints
 * before the rolled change, which is applied while the character lives. Biography notes follow
 * very-wounded transitions, and a worsening level triggers speech or a notification. The old and
 * new levels are then recorded. Heal item quality is judged by the wound-specific database checks.
 */
using System.Xml.Serialization;
using UnityEngine;


public class WoundChange : HealthChangesBase
{
    public void NewDayWoundChange(Character character)
    {
        if (StaticTagFinder.ScavengeManager.LastScavengerCharacter == character && StaticTagFinder.ScavengeManager.GotWoundsLastScavenge)
            return;

        bool isVeryWounded = false;
        int before = character.Statistics.HitPoints;

        // The level reflects start-of-day HitPoints. DaysDyingFromWounds is passed by reference
        // and reset in every band above Critical.
        StatisticLevels level = GetLevel(character.Statistics.HitPoints, ref isVeryWounded, ref character.Statistics.DaysDyingFromWounds);
        character.Statistics.IsVeryWounded = isVeryWounded;

        int woundsChange = CalculateChange(character, level, "NewDayWoundChange");


        if (character.IsAlive)           //Death
        {
            character.Statistics.ChangeCharacterBaseStat(new Statistic(BaseStats.HitPoints, woundsChange), false);

            // Checked again because the hit point change can kill the character.
            if (character.IsAlive)
            {
                AddBiographyEntry(character);
            }
        }
        

        // Higher enum values are worse bands. HitPointsLevel still holds yesterday's level here,
        // because it is overwritten only below.
        if(level > character.Statistics.HitPointsLevel && character.IsAlive)
        {
            if (character.Statistics.HitPointsLevel <= StatisticLevels.Good)        //NA POCZĄTKU DNIA gdy postać jest dobrzez zdrowiem
            {
                var speech = new SpeechInfo(Situation.WoundNotSpeechable, SpeechType.WhatToDo, character.NameTag);
                StaticTagFinder.SpeechManager.AddSpeech(speech, false);
            }
            else
            {
                StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.Wound, character.transform, character, null);

                var speech = new SpeechInfo(Situation.FeelingWorse_NotSpeechable, SpeechType.WhatToDo, character.NameTag);
                StaticTagFinder.SpeechManager.AddSpeech(speech, false);
            }
        }

        // The old level must be saved before HitPointsLevel is overwritten.
        character.Statistics.LastHitPointsLevel = character.Statistics.HitPointsLevel;
        character.Statistics.HitPointsLevel = level;

        TryAddNotification(character, before, character.Statistics.HitPoints);
    }

    protected override bool IsItemGoodQuality(int id)
    {
        return StaticTagFinder.ItemDatabase.IsItemGoodHealWoundsQuality(id);
    }

    protected override bool IsItemPoorQuality(int id)
    {
        return StaticTagFinder.ItemDatabase.IsItemBadHealWoundsQuality(id);
    }

    /// <summary>
    /// WasVeryWounded makes each note fire once per transition: VeryWounded on reaching Wounds3 or
    /// worse, WoundsEnds on dropping below it.
    /// </summary>
    void AddBiographyEntry(Character character)
    {
        var level = character.Statistics.GetHitPointsStatistics();
        if (character.Statistics.WasVeryWounded && level < Statistics.Wounds3) //Visibility level VeryBad1
        {
            character.Statistics.WasVeryWounded = false;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.WoundsEnds, character);
        }
        else if (level >= Statistics.Wounds3 && !character.Statistics.WasVeryWounded) //Visibility level VeryBad1
        {
            character.Statistics.WasVeryWounded = true;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.VeryWounded, character);
            StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendVeryWounded, character);
        }
    }
}
