/*
 * Fills a garrison summary panel from two BastionData snapshots. Ready-to-fight, dead and morale
 * come from the first, while wounded and sick counts and their recovering icons come from the
 * second. Init stores both and redraws every section, and Refresh repeats that with the stored
 * data, so Init must run first. Recovering icons are prefab instances kept in a list for each
 * section and rebuilt on every redraw.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiGarrison : MonoBehaviour
{
  public GameObject UiGarrisonImprovementStatusPrefab;
  public TextMeshProUGUI GarrisonHeaderText;
  public TextMeshProUGUI SoldiersHeaderText;
  public Color BlankColor;
  public Color RedColor;
  public Color BlackColor;
  public TextMeshProUGUI ReadyToFightCountText;
  public TextMeshProUGUI ReadyToFightText;
  public Image WoundedImage;
  public Sprite WoundedIcon;
  public Sprite NoWoundedIcon;
  public Transform WoundedStatusIconsHolder;
  public TextMeshProUGUI WoundedCountText;
  public TextMeshProUGUI WoundedText;
  public Image SickImage;
  public Sprite SickIcon;
  public Sprite NoSickIcon;
  public Transform SickStatusIconsHolder;
  public TextMeshProUGUI SickCountText;
  public TextMeshProUGUI SickText;
  public Image DeadImage;
  public Sprite DeadIcon;
  public Sprite NoDeadIcon;
  public TextMeshProUGUI DeadCountText;
  public TextMeshProUGUI DeadText;
  public Image MoraleImage;
  public Sprite MoraleHighIcon;
  public Sprite MoraleMediumIcon;
  public Sprite MoraleLowIcon;
  public TextMeshProUGUI MoraleHeaderText;
  public TextMeshProUGUI MoraleText;
  /// <summary>
  /// Source for the ready-to-fight, dead and morale sections.
  /// </summary>
  private BastionData _data;
  /// <summary>
  /// Source for the wounded and sick sections, including the counts of defenders who are healing.
  /// </summary>
  private BastionData _bastionChangedData;
  /// <summary>
  /// Icons now shown, which SetImprovementStatusIcons destroys and rebuilds on each redraw.
  /// </summary>
  private List<GameObject> _uiWoundedStatuses = new List<GameObject>();
  private List<GameObject> _uiSickStatuses = new List<GameObject>();

  public bool IsActive { get; private set; }

  /// <summary>
  /// Headers are translated once at Start; every other label is translated on each Init.
  /// </summary>
  private void Start()
  {
    GarrisonHeaderText.text = LanguageManager.Translate("GuiGarrisonHeader");
    SoldiersHeaderText.text = LanguageManager.Translate("GuiSoldiersHeader");
    MoraleHeaderText.text = LanguageManager.Translate("GuiMoraleHeader");
  }

  public void Init(BastionData data, BastionData bastionChangedData)
  {
    _data = data;
    _bastionChangedData = bastionChangedData;
    SetReadyToFightUi();
    SetWoundedUi();
    SetSickUi();
    SetDeadUi();
    SetMoraleUi();
  }

  private void SetReadyToFightUi()
  {
    int count = _data.GetHealthyBastionDefenders().Count;
    // The singular text is used only at exactly 1, so both 0 and 5 get the plural.
    this.ReadyToFightText.text = count == 1 ? LanguageManager.Translate("GuiGarrisonSoldiersReadyToFight") : LanguageManager.Translate("GuiGarrisonSoldiersReadyToFightPlural");
    this.ReadyToFightCountText.text = count.ToString();
  }

  private void SetWoundedUi()
  {
    int count = _bastionChangedData.GetWoundedBastionDefenders().Count;
    Color a;
    // Zero wounded gets BlankColor and the no-wounded icon, and any positive count gets RedColor
    // and the wounded icon; the label always uses the plural tag.
    if (count < 1)
    {
      a = BlankColor;
    }
    else
    {
      a = RedColor;
    }
    this.WoundedText.text = LanguageManager.Translate("GuiGarrisonSoldiersWoundedPlural");
    this.WoundedCountText.text = count.ToString();
    this.WoundedText.color = a;
    this.WoundedCountText.color = a;
    if (count >= 1)
    {
      this.WoundedImage.sprite = this.WoundedIcon;
    }
    else
    {
      this.WoundedImage.sprite = this.NoWoundedIcon;
    }
    // One icon per wounded defender who is healing.
    SetImprovementStatusIcons(_bastionChangedData.GetWoundedHealingDefenders().Count, WoundedStatusIconsHolder, _uiWoundedStatuses);
  }

  private void SetSickUi()
  {
    int count = this._bastionChangedData.GetSickBastionDefenders().Count;
    Color a;
    // Same pattern as wounded: blank at zero, red and the sick icon from one upward.
    if (count < 1)
    {
      a = BlankColor;
    }
    else
    {
      a = RedColor;
    }
    this.SickText.text = LanguageManager.Translate("GuiGarrisonSoldiersSickPlural");
    this.SickCountText.text = count.ToString();
    this.SickText.color = a;
    this.SickCountText.color = a;
    if (count >= 1)
    {
      this.SickImage.sprite = SickIcon;
    }
    else
    {
      this.SickImage.sprite = NoSickIcon;
    }
    // One icon per sick defender who is healing.
    SetImprovementStatusIcons(_bastionChangedData.GetSickHealingDefenders().Count, SickStatusIconsHolder, _uiSickStatuses);
  }

  private void SetDeadUi()
  {
    int count = this._data.GetDeadDefenders().Count;
    if (count >= 1)
    {
      this.DeadImage.sprite = DeadIcon;
    }
    else
    {
      this.DeadImage.sprite = NoDeadIcon;
    }
    // Singular only at exactly 1; only the label is recoloured, going black from one upward.
    DeadText.text = count == 1 ? LanguageManager.Translate("GuiGarrisonSoldiersDead") : LanguageManager.Translate("GuiGarrisonSoldiersDeadPlural");
    DeadCountText.text = count.ToString();
    DeadText.color = count >= 1 ? BlackColor : BlankColor;
  }

  private void SetMoraleUi()
  {
    // Low and GameLost share the low icon; any other state leaves the previous sprite and text in
    // place.
    switch (_data.GetBastionMorale())
    {
      case BastionMoraleState.High:
        MoraleImage.sprite = MoraleHighIcon;
        MoraleText.text = LanguageManager.Translate("GuiGarrisonMoraleHigh");
        break;
      case BastionMoraleState.Medium:
        MoraleImage.sprite = MoraleMediumIcon;
        MoraleText.text = LanguageManager.Translate("GuiGarrisonMoraleMedium");
        break;
      case BastionMoraleState.Low:
      case BastionMoraleState.GameLost:
        MoraleImage.sprite = MoraleLowIcon;
        MoraleText.text = LanguageManager.Translate("GuiGarrisonMoraleLow");
        break;
    }
  }
  
  /// <summary>
  /// Destroys the previous icons and clears the list before creating count new ones under holder,
  /// each with a recovering tooltip; a count of 0 just clears.
  /// </summary>
  private void SetImprovementStatusIcons(int count, Transform holder, List<GameObject> uiStatuses)
  {
    for (int index = 0; index < uiStatuses.Count; ++index)
      Destroy(uiStatuses[index].gameObject);
    uiStatuses.Clear();
    for (int index = 0; index < count; ++index)
    {
      GameObject gameObject = Instantiate(UiGarrisonImprovementStatusPrefab, holder);
      uiStatuses.Add(gameObject);
      UiTextTooltip component = gameObject.AddComponent<UiTextTooltip>();
      component.TooltipTranslationTag = "TooltipBastionBarDefendersRecovering";
    }
  }

  public void Refresh()
  {
    Init(_data, _bastionChangedData);
  }

  public void SetActive(bool state)
  {
    // IsActive mirrors the last state passed here, not the object's real active state.
    IsActive = state;
    gameObject.SetActive(IsActive);
  }
}
