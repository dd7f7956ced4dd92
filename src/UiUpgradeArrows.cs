/*
 * Holds a reference to the text element of an upgrade arrows graphic.
 */
using TMPro;
using UnityEngine;

public class UiUpgradeArrows : MonoBehaviour
{
    public TextMeshProUGUI Arrowtext;
}
