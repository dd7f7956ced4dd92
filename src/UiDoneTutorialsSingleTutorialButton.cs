/*
 * Button in the done-tutorials list. It labels itself with its tutorial's first step header and
 * replays that tutorial with forceShow set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiDoneTutorialsSingleTutorialButton : MonoBehaviour
{
  public TextMeshProUGUI Label;

  private TutorialContext _myTutorialContext;
  
  
  public void Setup(TutorialContext tutorialContext)
  {
    gameObject.SetActive(true);
    _myTutorialContext = tutorialContext;
    
    // When the holder has no tutorial for this context, the label keeps its previous text.
    int dataIndex = StaticTagFinder.TutorialsManager.TutorialsHolder.Tutorials.FindIndex(a =>
    {
      return a.Context == tutorialContext;
    });
    
    if(dataIndex>=0)
      Label.text = LanguageManager.Translate(StaticTagFinder.TutorialsManager.TutorialsHolder.Tutorials[dataIndex].Steps[0].HeaderTag);
  }

  public void ShowTutorial()
  {
    // forceShow lets an already finished tutorial be shown again.
    StaticTagFinder.TutorialsManager.ShowTutorial(_myTutorialContext, true);
  }
}
