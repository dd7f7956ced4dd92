/*
 * Each time the object is enabled, waits until the end of the frame and then copies the preferred
 * height of its text into the parent LayoutElement. The TMP text takes priority over the legacy
 * Text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class UiLayoutElementChild  : MonoBehaviour {

    public LayoutElement Parent;
    public Text text;
    public TMPro.TMP_Text TmpText;

    private void OnEnable()
    {
        StartCoroutine(UpdateHeightAfterFrame());
    }

    protected IEnumerator UpdateHeightAfterFrame()
    {
        // Waiting for the end of the frame lets the text lay itself out first, so preferredHeight
        // reflects the current content.
        yield return new WaitForEndOfFrame();
        if (TmpText != null)
        {
            Parent.preferredHeight = TmpText.preferredHeight;
        }
        else if (text != null)
        {
            Parent.preferredHeight = text.preferredHeight;
        }
    }
}
