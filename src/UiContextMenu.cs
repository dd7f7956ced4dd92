/*
 * Hides its own game object two end-of-frame waits after any left or right mouse-button release,
 * wherever that release happens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UiContextMenu : MonoBehaviour
{
    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // A release of either button starts its own wait, so quick clicks can queue several
        // closes.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            StartCoroutine(CloseAfterTwoFrames());
        }
    }

    private IEnumerator CloseAfterTwoFrames()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Close();
    }
}
