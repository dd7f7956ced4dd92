/*
 * Action button that also shows a count as have/max text; for example, 3 and 10 show "3/10".
 */
using TMPro;

public class UiInteractionCountButton : UiInteractionButton
{
	public TextMeshProUGUI CountText;

	public void SetCount(int haveAmount, int max)
	{
		CountText.text = string.Format("{0}/{1}", haveAmount.ToString(), max.ToString());
	}

}
