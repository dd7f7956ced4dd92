/*
 * Base behaviour for an editor tab. Init stores the building data and shows the object, and
 * CloseTab hides it. Two helpers keep ScrollRect positions: each reads the current normalized
 * position, waits until the end of the frame, then writes that position back to any rect still
 * active in the hierarchy. A single coroutine field gates both helpers, so only one restore runs
 * at a time and a request made while one is pending is dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiEditTab : MonoBehaviour
{
    public BuildingType BuildingType;
    protected BuildingBaseData _buildingBaseData;

    /// <summary>
    /// Non-null while a restore coroutine is pending; each coroutine clears it as its last step.
    /// </summary>
    private Coroutine _scrollerCoroutine;

    public virtual void Init(BuildingBaseData buildingBaseData)
    {
        _buildingBaseData = buildingBaseData;
        gameObject.SetActive(true);
    }

    public void CloseTab()
    {
        gameObject.SetActive(false);
    }

    public void TryToRestoreSingleScrollRectPosition(ScrollRect scrollRect)
    {
        if (_scrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy)
        {
            _scrollerCoroutine = StartCoroutine(ForceScrollToPos(scrollRect));
        }
    }

    public void TryToRestoreScrollBarPositions(ScrollRect scrollRect1, ScrollRect scrollRect2)
    {
        if (_scrollerCoroutine == null)
        {
            _scrollerCoroutine = StartCoroutine(RestoreScrollBarPositions(scrollRect1, scrollRect2));
        }
    }

    IEnumerator RestoreScrollBarPositions(ScrollRect scrollRect1, ScrollRect scrollRect2)
    {
        var pos1 = scrollRect1.normalizedPosition;
        var pos2 = scrollRect2.normalizedPosition;

        // Waiting until frame end means changes made later in this frame are overwritten by the
        // value saved above.
        yield return new WaitForEndOfFrame();

        if (scrollRect1.gameObject.activeInHierarchy)
        {
            scrollRect1.normalizedPosition = pos1;
        }
        if (scrollRect2.gameObject.activeInHierarchy)
        {
            scrollRect2.normalizedPosition = pos2;
        }

        _scrollerCoroutine = null;
    }

    IEnumerator ForceScrollToPos(ScrollRect rectToRestore)
    {
        var pos = rectToRestore.normalizedPosition;

        yield return new WaitForEndOfFrame();

        if (rectToRestore.gameObject.activeInHierarchy)
        {
            rectToRestore.normalizedPosition = pos;
        }
        
        _scrollerCoroutine = null;
    }
}
