/*
 * Window listing tutorials the player can replay. Opening it fills pooled buttons from
 * TutorialsManager.GetDoneTutorials and creates new buttons only when the list outgrows the pool.
 * Closing it hides the buttons and raises OnDoneTutorialsClosed.
 */
using System;
using System.Collections.Generic;
using Elvivia.Windows;
using UnityEngine;

public class UiWindowDoneTutorials : UiBaseWindow
{
  public GameObject Window;
  public Transform ButtonsHolder;
  public UiDoneTutorialsSingleTutorialButton SingleButtonRef;

  public event Action OnDoneTutorialsClosed;
  
  private List<UiDoneTutorialsSingleTutorialButton> _spawnedButtons = new List<UiDoneTutorialsSingleTutorialButton>();

  public void HideWindowClick()
  {
    CloseWindow();
  }

  protected override void CloseThisWindow(Character character)
  {
    WantToBeActive = false;
    ChangeActivity();

    // Buttons are hidden rather than destroyed, so the next opening can reuse them.
    for (int i = 0; i < _spawnedButtons.Count; i++)
    {
	    _spawnedButtons[i].gameObject.SetActive(false);
    }
    
    Window.SetActive(false);
    if (OnDoneTutorialsClosed != null)
    {
	    OnDoneTutorialsClosed();
    }
  }

  /// <summary>
  /// UiTutorial calls this to close the window while a tutorial plays, then reopens the window
  /// afterwards.
  /// </summary>
  public void HideViaTutorial()
  {
    CloseWindow();
  }

  protected override void OpenThisWindow(Character Character)
  {
    WantToBeActive = true;
    ChangeActivity();
    
    Window.SetActive(true);
    List<TutorialContext> doneTutorials = StaticTagFinder.TutorialsManager.GetDoneTutorials();
    for (int i = 0; i < doneTutorials.Count; i++)
    {
      // Buttons are reused across openings; only the missing ones are instantiated under
      // ButtonsHolder.
      if (i >= _spawnedButtons.Count)
      {
	      _spawnedButtons.Add(Instantiate(SingleButtonRef, ButtonsHolder));
      }
	    
      _spawnedButtons[i].Setup(doneTutorials[i]);
    }
  }

  protected override void RefreshThisWindow()
  {
  }
}
