/*
 * Window that plays a tutorial step by step. ShowTutorial starts a tutorial when none is running
 * and queues its context otherwise. NextStep and PreviousStep move through the steps and load each
 * step's image; going past the last step marks the tutorial finished and closes it. CloseTutorial
 * then asks TutorialsManager for one queued context, or reopens the done-tutorials window if it
 * was hidden to make room. Starting game time force-closes an open tutorial.
 */
using System.Collections.Generic;
using System.Linq;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiTutorial : UiBaseWindow
{
  public GameObject Panel;
  
	public Button ContinueButton;
	public Button BackButton;
	
	private SingleTutorial _currentTutorial;
	/// <summary>
	/// Contexts waiting to be shown; a set, so a context queued twice is shown once.
	/// </summary>
	private HashSet<TutorialContext> _tutorialsQueued = new HashSet<TutorialContext>();
	/// <summary>
	/// -1 means no step is shown; NextStep increments before reading, so -1 leads to step 0.
	/// </summary>
	private int _currentStep; 
	private bool _isTutorialRunning; 
	public bool WasDoneTutorialsWindowOpenWhenTutorialStarted { get; private set; }
	
  public TextMeshProUGUI Header;
  public TextMeshProUGUI Content;
  public Image Image;
  
  private Sprite _cachedSprite;
  /// <summary>
  /// True only for sprites from Resources.Load; backup sprites belong to the holder and are never
  /// unloaded here.
  /// </summary>
  private bool _isSpriteLoadedFromResources;

  private void Awake()
  {
    TimeController.OnTimeStarted += ForceDisable;
  }

  private void OnDestroy()
  {
    TimeController.OnTimeStarted -= ForceDisable;
  }

  private void TryToUnloadCachedSprite()
  {
    if (_isSpriteLoadedFromResources && _cachedSprite != null)
    {
      Resources.UnloadAsset(_cachedSprite);
      _isSpriteLoadedFromResources = false;
    }
  }

  private void PlaySoundOnClick()
  {
		StaticTagFinder.AudioController.PlayInterfaceSound(null);
  }
  
  public override bool OnEnterPressed()
  {
	  ContinueButton.onClick.Invoke();
	  return true;
  }

  public void ShowTutorial(SingleTutorial singleTutorial, bool fromTutorialsWindow = false)
  {
	  OpenWindow();
	  
	  // Remembered so CloseTutorial can reopen that window when no queued tutorial follows.
	  WasDoneTutorialsWindowOpenWhenTutorialStarted = StaticTagFinder.WindowsManager.UiWindowDoneTutorials.IsWindowOpen();
	  if (WasDoneTutorialsWindowOpenWhenTutorialStarted)
	  {
		  StaticTagFinder.WindowsManager.UiWindowDoneTutorials.HideViaTutorial();
	  }

    BackButton.gameObject.SetActive(false);
    // Nothing starts or queues while a loading screen is on screen; TutorialsManager holds such
    // requests back until the fade-out.
    if (StaticTagFinder.LoadingScreen == null || !StaticTagFinder.LoadingScreen.IsOnScreen)
    {
      if (!_isTutorialRunning)
      {
        _isTutorialRunning = true;
        Panel.SetActive(true);

        _currentStep = -1;
        _currentTutorial = singleTutorial;
        NextStep();
      }
      else
      {
	      _tutorialsQueued.Add(singleTutorial.Context);
      }
    }
  }

  public void PreviousStep()
  {
    // Goes back one step by subtracting two and letting NextStep add one, so step 3 leads to step
    // 2.
    _currentStep -= 2;
    NextStep();
  }

  public void NextStep()
  {
    _currentStep++;
    if (_currentStep < _currentTutorial.Steps.Count)
    {
	    int imageIndex = -1;

      // Picks the image for the game language and falls back to English. When neither exists, or
      // the step has no images, a random backup sprite is used.
      if (_currentTutorial.Steps[_currentStep].Images.Count > 0)
      {
        imageIndex = _currentTutorial.Steps[_currentStep].Images.FindIndex(a => a.Language == LanguageManager.GameLanguage);
        if (imageIndex < 0)
        {
          imageIndex = _currentTutorial.Steps[_currentStep].Images.FindIndex(a => a.Language == Languages.EN);
        }        
      }

      // Unloads the previous step's sprite before replacing it.
      TryToUnloadCachedSprite();
      if (imageIndex >= 0)
      {
        string pathToSpriteInResources = _currentTutorial.Steps[_currentStep].Images[imageIndex].SpriteResourcePath;
        _cachedSprite = Resources.Load<Sprite>(pathToSpriteInResources);
        _isSpriteLoadedFromResources = true;
      }
      else
      {
        _cachedSprite =
          StaticTagFinder.TutorialsManager.TutorialsHolder.Backup[
            Random.Range(0, StaticTagFinder.TutorialsManager.TutorialsHolder.Backup.Count)];
        _isSpriteLoadedFromResources = false;
      }

      if (_cachedSprite != null)
      {
        Image.sprite = _cachedSprite;
        Image.SetNativeSize();      
      }

      Header.text = LanguageManager.Translate(_currentTutorial.Steps[_currentStep].HeaderTag);
      Content.text = LanguageManager.Translate(_currentTutorial.Steps[_currentStep].ContentTag);

      BackButton.gameObject.SetActive(_currentStep > 0);
    }
    else
    {
      // Moving past the last step counts as finishing, which records the flag in TutorialsManager.
      StaticTagFinder.TutorialsManager.TutorialFinished(_currentTutorial.Context);
      CloseTutorial();
    }
  }

  private void ForceDisable()
  {
    // Closes only when a step is shown.
    if(_currentStep != -1) 
      CloseTutorial();
  }
  
  public bool IsTutorialActive()
  {
    return Panel.activeSelf;
  }
  
  public void CloseTutorial()
  {
    _currentStep = -1; 
    Panel.SetActive(false);
    TryToUnloadCachedSprite();
    CloseWindow();
    _isTutorialRunning = false;
    if (_tutorialsQueued.Count > 0)
    {
	    // Takes whichever context the set enumerates first and hands it to TutorialsManager, which
	    // checks again whether it should show.
	    TutorialContext first = _tutorialsQueued.First();
	    _tutorialsQueued.Remove(first);
	    StaticTagFinder.TutorialsManager.ShowTutorial(first);
    }
    else if (WasDoneTutorialsWindowOpenWhenTutorialStarted)
    {
	    WasDoneTutorialsWindowOpenWhenTutorialStarted = false;
	    StaticTagFinder.WindowsManager.UiWindowDoneTutorials.OpenWindow();
    }
    
    TimeController.UpdatePauseState();
  }

  protected override void PlaySoundOnClose()
  {
  }

  protected override void CloseThisWindow(Character character)
  {
  }

  protected override void OpenThisWindow(Character Character)
  {
  }

  protected override void RefreshThisWindow()
  {
  }
}
