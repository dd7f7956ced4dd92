/*
 * Holds a scroll panel's header text, base-options holder and content holder.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiScrollRectObjectProperties : MonoBehaviour
{
    public TextMeshProUGUI Header;
    public Transform BaseOptionsHolder;
    public Transform ContentHolder;
}
