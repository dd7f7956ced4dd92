/*
 * Asset data for tutorials. Each tutorial is keyed by its context and made of steps with header
 * and content text tags and per-language image paths under Resources. Backup sprites stand in when
 * a step has no usable image.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialsHolder : ScriptableObject
{
  public List<SingleTutorial> Tutorials;
  public List<Sprite> Backup;
}

[System.Serializable]
public class SingleTutorial
{
  public string Name;
  public List<SingleTutorialStep> Steps;
  public TutorialContext Context;
}

[System.Serializable]
public class SingleTutorialStep
{
  public string HeaderTag;
  public string ContentTag;
  public List<SingleTutorialStepLocalizedImages> Images;
}

[System.Serializable]
public class SingleTutorialStepLocalizedImages
{
  public string SpriteResourcePath;
  public Languages Language;
}
