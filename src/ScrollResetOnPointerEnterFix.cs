/*
 * Lets the vertical layout group size this object for three frames, then copies the resulting rect
 * size into the LayoutElement's preferred width and height and disables the group, so the size
 * stays fixed from then on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScrollResetOnPointerEnterFix : MonoBehaviour
{
    [SerializeField] private VerticalLayoutGroup _verticalLayoutGroup;
    [SerializeField] private LayoutElement _layoutElement;
    
    private int _i;
    private int _framesToSkip = 3;
    
    private void Start()
    {
        StartCoroutine(TurnOffLayoutGroupAfterFewFrames());
    }

    IEnumerator TurnOffLayoutGroupAfterFewFrames()
    {
        for (_i = 0; _i < _framesToSkip; _i++)
        {
            yield return null;
        }

        Rect rect = (gameObject.transform as RectTransform).rect;
        _layoutElement.enabled = true;
        _layoutElement.preferredWidth = rect.width;
        _layoutElement.preferredHeight = rect.height;
        _verticalLayoutGroup.enabled = false;
    }
}
