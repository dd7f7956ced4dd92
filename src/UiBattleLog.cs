/*
 * One battle log line that shows the given text and icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiBattleLog : MonoBehaviour
{
  public TextMeshProUGUI Text;
  public Image Icon;

  public void Init(string text, Sprite icon)
  {
    Text.text = text;
    Icon.sprite = icon;
  }
}
