/*
 * Fills the labels of an amount slider. SetSlider writes a fixed minimum of 1, the given maximum
 * and an info text, and SetSliderAmount writes the current amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiItemSlider : MonoBehaviour
{
    public Slider Slider;
    public Text Min;
    public Text Max;
    public Text CurrentAmount;
    public Text Info;
    public Button OKButton;

    public void OkButton()
    {
        
    }

    public void SetSlider(int max, string info)
    {
        Min.text = "1";
        Max.text = max.ToString();
        Info.text = info;
    }

    public void SetSliderAmount(int amount)
    {
        CurrentAmount.text = amount.ToString();
    }
}
