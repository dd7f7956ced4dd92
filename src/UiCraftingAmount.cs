/*
 * Shows one integer amount as text in the bound Text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCraftingAmount : MonoBehaviour
{
    public Text Amount;

    public void SetAmount(int amount)
    {
        Amount.text = amount.ToString();
    }
}
