/*
 * Coordinates enemy speech so that reactions don't talk over each other. The CallOn methods are
 * the entry points for seeing, losing sight of or mishearing the player. Each one checks
 * AiCurrentSpeeches for a speaker already in a given situation before asking an AiSpeech to talk,
 * and a speaker that talks is added to that list. ISeeYou ends every listed speech, while
 * DontSeeYouAnymore replaces only ISeeYou. An evening callback registered with the core loop also
 * makes one patrolling enemy announce the changing of the guards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AiSpeechManager : MonoBehaviour
{
    public List<AiSpeech> AiCurrentSpeeches = new List<AiSpeech>();
    public List<AiSpeech> EveningPatrollingEnemys = new List<AiSpeech>();

    // Use this for initialization
    void Start()
    {
        StaticTagFinder.CoreLoop.RegisterEveningAction(EveningStarted);
    }

    private void EveningStarted()
    {
        if(Castle.TimeOfDay == TimeOfDay.Evening && EveningPatrollingEnemys.Count > 0)
        {
            // Makes up to five random picks and stops at the first enemy that speaks; the same
            // enemy can be picked again, and busy enemies or ones without this situation make that
            // attempt fail.
            for(int i = 0; i < 5; i++)
            {
                int randomAi = UnityEngine.Random.Range(0, EveningPatrollingEnemys.Count);
                if (EveningPatrollingEnemys[randomAi].GenerateSpeechBubble(Situation.ChangingTheGuards, SpeechType.Enemy, null, null))
                {
                    break;
                }
            }
        }
    }

    private bool IsAiSpeechGoing(Situation situation)
    {
        AiSpeech aiSpeech = AiCurrentSpeeches.Find(x => x.AlreadySpeaking == situation);
        if (aiSpeech != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void EndAiSpeechIfPossible(Situation situation)
    {
        AiSpeech aiSpeech = AiCurrentSpeeches.Find(x => x.AlreadySpeaking == situation);
        if (aiSpeech != null)
        {
            aiSpeech.SpeechEnds();
        }
    }

    private void EndAllSpeeches()
    {
        // Ends and removes the front entry until the list is empty, so each listed speaker is
        // ended once.
        while (AiCurrentSpeeches.Count > 0)
        {
            AiCurrentSpeeches[0].SpeechEnds();
            AiCurrentSpeeches.RemoveAt(0);
        }
    }

    public void CallOnEnemyMisshear(AiSpeech enemy)
    {
        EnemyMisshear(enemy);
    }

    private void EnemyMisshear(AiSpeech enemySpeech)
    {
        if (!IsAiSpeechGoing(Situation.MissHeared) && !enemySpeech.IsAlreadySpeaking)
        {
            // A mishearing line replaces a running HearedSomething line from any speaker.
            EndAiSpeechIfPossible(Situation.HearedSomething);
            enemySpeech.GenerateSpeechBubble(Situation.MissHeared, SpeechType.Enemy, enemySpeech.transform);
            AiCurrentSpeeches.Add(enemySpeech);
        }
    }

    public void CallOnEnemySeeUs(AiSpeech enemy)
    {
        EnemySeeUs(enemy);
    }

    private void EnemySeeUs(AiSpeech enemySpeech)
    {
        Situation aiSpeech = enemySpeech.AlreadySpeaking;
        // The enemy's own earlier hearing or losing-sight line may be cut short by ISeeYou.
        bool CanSpeak = aiSpeech == Situation.HearedSomething || aiSpeech == Situation.MissHeared || aiSpeech == Situation.DontSeeYouAnymore;
        
        if (!IsAiSpeechGoing(Situation.ISeeYou))
        {
            if(!enemySpeech.IsAlreadySpeaking || 
                (enemySpeech.IsAlreadySpeaking && CanSpeak))
            {
                EndAllSpeeches();
                enemySpeech.GenerateSpeechBubble(Situation.ISeeYou, SpeechType.Enemy, enemySpeech.transform); 
                AiCurrentSpeeches.Add(enemySpeech);
            }
        }
    }

    public void CallOnEnemyDontSee(AiSpeech enemy)
    {
        EnemyDontSee(enemy);
    }

    private void EnemyDontSee(AiSpeech enemySpeech)
    {
        if (!IsAiSpeechGoing(Situation.DontSeeYouAnymore))
        {
            if (!enemySpeech.IsAlreadySpeaking ||
                (enemySpeech.IsAlreadySpeaking && IsAiSpeechGoing(Situation.ISeeYou)))
            {                
                // The ISeeYou line ends only once the new bubble is actually shown, so a failed
                // generation leaves it running.
                if (enemySpeech.GenerateSpeechBubble(Situation.DontSeeYouAnymore, SpeechType.Enemy, enemySpeech.transform))
                {
                    EndAiSpeechIfPossible(Situation.ISeeYou);
                    AiCurrentSpeeches.Add(enemySpeech);
                }
            }
        }
    }
}
