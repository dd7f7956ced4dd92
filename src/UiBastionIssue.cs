using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the bastion's issue list. A row is made once per BastionIssue value and only shown
/// or hidden afterwards. Its text is the translation of "BastionIssue" followed by the issue's
/// name, e.g. BastionIssueNoArrows, and its icon the entry of IssueIcons at the issue's number.
/// </summary>
public class UiBastionIssue : MonoBehaviour
{
    public Image Icon;
    public TextMeshProUGUI Text;
    public Sprite[] IssueIcons;

    public BastionIssue BastionIssue { get; private set; }
    public bool IsActive { get; private set; }

    public void Init(BastionIssue issue)
    {
        BastionIssue = issue;
        Text.text = LanguageManager.Translate("BastionIssue" + issue);

        int index = (int)issue;
        if (Icon != null && IssueIcons != null && index < IssueIcons.Length && IssueIcons[index] != null)
        {
            Icon.sprite = IssueIcons[index];
        }
    }

    public void SetActiveState(bool state)
    {
        IsActive = state;
        gameObject.SetActive(state);
    }
}
