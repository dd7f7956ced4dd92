/*
 * Shows tutorials by context and records which ones the player has finished. Tutorials are indexed
 * from the TutorialsHolder asset on first use. ShowTutorial either passes a tutorial straight to
 * UiTutorial or, while a loading screen is up, queues it until the screen fades out. Completion is
 * stored in GlobalDataSave as bit flags, 32 to an integer, under keys made of a prefix and a slot
 * number. TutorialFinished sets these flags, HasPlayerDoneTutorial reads them, and SkipTutorial
 * and ResetTutorial overwrite them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialsManager : MonoBehaviour
{
  public TutorialsHolder TutorialsHolder;
  public bool DisableTutorials;
  
  /// <summary>
  /// Number of 32-bit slots needed to hold one flag per context value. Example: a largest value of
  /// 40 gives 40 / 32 = 1, plus 1, so two slots.
  /// </summary>
  private static int _tutorialsCount = (Enum.GetValues(typeof(TutorialContext))
    .Cast<int>().Max() / 32) + 1;
  private const string TutorialPlayerPrefsKey = "siegeTutorial";

  private bool _init;
  private bool _isDelayedTutorialsActionSubscribed;
  private readonly List<TutorialContext> _delayedTutorialsAfterLoading = new List<TutorialContext>();
  private readonly Dictionary<TutorialContext, SingleTutorial> _tutorials = new Dictionary<TutorialContext, SingleTutorial>();
  
  //Warning!! be sure that you have your tutorial is added to _doneTutorials in correct pos!
  private List<TutorialContext> _doneTutorials = new List<TutorialContext>()
  {
    TutorialContext.GameStart,
    TutorialContext.Pile,
    TutorialContext.Building,
    TutorialContext.Crafting,
    TutorialContext.Dormitory,
    TutorialContext.AnimaRoom,
    TutorialContext.RatTrap,
    TutorialContext.WaterCollector,
    TutorialContext.SecondCharacter,
    TutorialContext.EconomySummary,
    TutorialContext.ScavengePreparation,
    TutorialContext.Scavenge,
    TutorialContext.ScavengeGuards,
    TutorialContext.ScavengeOnSeen,
    TutorialContext.ScavengeBackToCastle,
    TutorialContext.Bastion,
    TutorialContext.BastionWalls,
    TutorialContext.BastionFood,
    TutorialContext.BastionFirstBattle,
    TutorialContext.SecondBattle,
    TutorialContext.Scouting,
    TutorialContext.AdvancedScouting,
    TutorialContext.Trebuchet,
    TutorialContext.TrebuchetBattle,
  };
  
  /// <summary>
  /// Runs once; later calls return early. Marks the object to survive scene loads, remaps image
  /// languages and fills _tutorials. When two tutorials share a context, the first is kept and each
  /// later one is logged as an error.
  /// </summary>
  private void Init()
  {
    if (_init) return;

    DontDestroyOnLoad(this);
    NormalizePorBrLanguage();
    for (int i = 0; i < TutorialsHolder.Tutorials.Count; i++)
    {
      if(!_tutorials.ContainsKey(TutorialsHolder.Tutorials[i].Context))
        _tutorials.Add(TutorialsHolder.Tutorials[i].Context, TutorialsHolder.Tutorials[i]);
      else
        Debug.LogErrorFormat("Tutorials system error: there is context duplication at index {0}",i);
    }

    _init = true;
  }

  /// <summary>
  /// Rewrites every image tagged Languages.POR to Languages.BR in the holder's data, so a lookup by
  /// game language finds those images under BR.
  /// </summary>
  private void NormalizePorBrLanguage()
  {
    for (int i = 0, tutorialsCount = TutorialsHolder.Tutorials.Count; i < tutorialsCount; i++)
    {
      SingleTutorial singleTutorial = TutorialsHolder.Tutorials[i];
      for (int j = 0, stepsCount = singleTutorial.Steps.Count; j < stepsCount; j++)
      {
        SingleTutorialStep singleTutorialStep = singleTutorial.Steps[j];
        for (int k = 0, imageCount = singleTutorialStep.Images.Count; k < imageCount; k++)
        {
          SingleTutorialStepLocalizedImages singleTutorialStepLocalizedImages = singleTutorialStep.Images[k];
          if (singleTutorialStepLocalizedImages.Language == Languages.POR)
          {
            singleTutorialStepLocalizedImages.Language = Languages.BR;
          }
        }
      }
    }
  }
  
  public void ShowTutorial(TutorialContext context, bool forceShow = false)
  {
    // && binds tighter than ||, so DisableTutorials always blocks. A done tutorial, a nonzero game
    // layer or a mod block only when forceShow is false.
    if (DisableTutorials || (HasPlayerDoneTutorial(context) || StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer != 0 || LoadingManager.IsMod) && forceShow ==false)
      return;
    
    Init();
    if (_tutorials.ContainsKey(context))
    {
      // While the game is not loaded and the loading screen shows, the request waits for the
      // fade-out instead of opening under the loading screen; only one fade-out callback is
      // registered however many contexts wait.
      if (!StaticTagFinder.LoadingManager.GameLoaded && StaticTagFinder.LoadingScreen != null &&
          StaticTagFinder.LoadingScreen.IsOnScreen)
      {
        TryAddDelayedTutorial(context);
        if (!_isDelayedTutorialsActionSubscribed)
        {
          _isDelayedTutorialsActionSubscribed = true;
          StaticTagFinder.LoadingScreen.AddOrInvokeOnLoadingSceenFadeOutAction(ShowDelayedTutorials);   
        }
      }
      else
      {
        StaticTagFinder.WindowsManager.UiTutorial.ShowTutorial(_tutorials[context], forceShow);  
      }
    }
    else
    {
      Debug.LogErrorFormat("Tutorials system error: there is no tutorial matching context '{0}'", context);
    }
  }

  private void TryAddDelayedTutorial(TutorialContext context)
  {
    if (!_delayedTutorialsAfterLoading.Contains(context))
    {
      _delayedTutorialsAfterLoading.Add(context);
    }
  }
  
  /// <summary>
  /// Sends each queued context through ShowTutorial again, so the done and layer checks run once
  /// more. It then empties the queue and unregisters, so the next loading phase can subscribe
  /// afresh.
  /// </summary>
  private void ShowDelayedTutorials()
  {
    for (int i = 0; i < _delayedTutorialsAfterLoading.Count; i++)
    {
      ShowTutorial(_delayedTutorialsAfterLoading[i]);
    }

    _delayedTutorialsAfterLoading.Clear();
    StaticTagFinder.LoadingScreen.RemoveOnLoadingSceenFadeOutAction(ShowDelayedTutorials);
    _isDelayedTutorialsActionSubscribed = false;
  }

  /// <summary>
  /// Writes -1 into every slot, which sets all 32 bits, so HasPlayerDoneTutorial reports every
  /// context as done.
  /// </summary>
  public void SkipTutorial()
  {
    for (int i = 0; i < _tutorialsCount; i++)
    {
      int index = i;
      GlobalDataSave.SetInt(string.Format("{0}{1}",TutorialPlayerPrefsKey,index, i), -1);
    }
  }

  /// <summary>
  /// Writes 0 into every slot, so the keys exist with every bit clear and no context counts as
  /// done.
  /// </summary>
  public static void ResetTutorial()
  {
    for (int i = 0; i < _tutorialsCount; i++)
    {
      int index = i;
      GlobalDataSave.SetInt(string.Format("{0}{1}",TutorialPlayerPrefsKey,index), 0);
    }
  }
      
  /// <summary>
  /// Sets the context's bit in its slot and keeps the other bits. Example: context value 37 goes to
  /// slot 37 / 32 = 1, under the key prefix plus "1", at bit 37 % 32 = 5.
  /// </summary>
  public void TutorialFinished(TutorialContext context)
  {
    int PlayerPrefsKeyIndex = (int)context / 32;
    
    string key = string.Format("{0}{1}",TutorialPlayerPrefsKey,PlayerPrefsKeyIndex);
    int why = (int)context % 32;

    BitArray b = null;
    
    if (GlobalDataSave.HasKey(key) == false)
    {
      b = new BitArray(BitConverter.GetBytes(0));
    }
    else
    {
      int stored = GlobalDataSave.GetInt(key, 0);
      b = new BitArray(BitConverter.GetBytes(stored));
    }
    
    b[why] = true;
    // BitArray copies its 32 bits back into a single int so the slot can be saved with SetInt.
    int[] array = new int[1];
    b.CopyTo(array, 0);
    GlobalDataSave.SetInt(key, array[0]);
  }
  
  /// <summary>
  /// Uses the same slot and bit as TutorialFinished; a slot that was never written means not done.
  /// </summary>
  private bool HasPlayerDoneTutorial(TutorialContext context)
  {
    int PlayerPrefsKeyIndex = (int)context / 32;
    
    string key = string.Format("{0}{1}", TutorialPlayerPrefsKey, PlayerPrefsKeyIndex);
    int why = (int)context % 32;
      
    if (GlobalDataSave.HasKey(key) == false) 
      return false;
    
    int stored = GlobalDataSave.GetInt(key, 0);
    BitArray b = new BitArray(BitConverter.GetBytes(stored));
    return b[why];
  }

  /// <summary>
  /// Returns the fixed list declared above, not the contexts recorded as finished.
  /// </summary>
  public List<TutorialContext> GetDoneTutorials()
  {
    return _doneTutorials;
  }
}
