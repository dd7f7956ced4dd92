/*
 * Owns the single on-screen tooltip. Callers pass an ITooltipFactory; the manager picks the prefab
 * registered for the factory's model, builds the tooltip, waits a quarter second of real time, and
 * shows it beside the mouse or beside a target transform, kept inside TooltipsHolder. Show and
 * hide requests share one coroutine slot, so each request stops the pending one and the latest
 * request wins. The same component samples an FPS average for an analytics event and, every frame,
 * pushes ambient colours to global shader properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class TooltipManager : MonoBehaviour, ITooltipManager, IDisposable {
	public Transform TooltipsHolder;
	public Transform DistrictTooltipHolder;
	public Canvas Canvas;
	public Vector2 TooltipMouseOffset = new Vector2(40, -15);
	public Vector2 MouseSize = new Vector2(35, 35);
	public Vector2 TooltipTransformOffset = new Vector2(0, 0);
	public TooltipDictionary[] TooltipsPrefabs;
	[Range(-100, 100)]
	public float TooltipScreenBorderMargin = 10;
	private System.Collections.IEnumerator _tooltipDelayEnumerator;
	
	public TooltipBehaviourBase Tooltip { get; private set; }
	public Transform TooltipHolder {
		get {
			return TooltipsHolder;
		}
	}
	
	
	public void Awake() {
		// The first sample comes after 120 seconds and then one every 60 seconds; the summary is
		// sent once, after 1200 seconds.
		this.InvokeRepeating("CheckFPSAnalytics", 120, 60); //1 min time                
		Invoke("AverageFPSAnalyticsSend", 1200);
	}
	
	/// <summary>
	/// Drives the normal show path once through a throwaway UiTextTooltip placed far off-screen.
	/// Deactivating the object right away runs its OnDisable, which hides the tooltip it just
	/// opened and so stops the show coroutine during its delay; the object is destroyed three
	/// seconds later.
	/// </summary>
	public void InitFakeTooltipHax() {
		TryHideItemTooltip();
		
		var fakeTooltipHax = new GameObject();
		fakeTooltipHax.transform.SetParent(Canvas.transform);
		var goUiText = fakeTooltipHax.AddComponent<UiTextTooltip>();
		goUiText.transform.position = new Vector3(90000,90000,0);
		goUiText.TooltipTranslationTag = "GuiCommonInventoryHeaderText";
		goUiText.OnPointerEnter(null);
		fakeTooltipHax.SetActive(false);
		Destroy(fakeTooltipHax, 3f);
	}
	
	public void Dispose() {
		if(Tooltip != null) {
			UnityEngine.Object.Destroy(Tooltip.gameObject);
		}
	}
	
	
	
	
	public void ShowTooltip(ITooltipFactory tooltipFactory, float preferedWidth = float.NaN, float preferedHeight = float.NaN) {
		ShowTooltip(tooltipFactory, TooltipType.Information, preferedWidth, preferedHeight);
	}
	
	public void ShowTooltip(ITooltipFactory tooltipFactory, TooltipType tooltipType, float preferedWidth = float.NaN, float preferedHeight = float.NaN) {
		ShowTooltip(tooltipFactory, tooltipType, null, preferedWidth, preferedHeight);
	}
	
	public void ShowTooltip(ITooltipFactory tooltipFactory, TooltipType tooltipType, Transform targetTransform, float preferedWidth = float.NaN, float preferedHeight = float.NaN) {	
		// The dictionary indexer throws KeyNotFoundException for a type with no entry; only Hint
		// and Information are registered.
		if(!UITooltipsParameters.TooltipTypesDisplayStatus[tooltipType]) {
			return;
		}
		
		// Stopping the stored coroutine cancels a pending hide or an earlier show that is still in
		// its delay.
		if(_tooltipDelayEnumerator != null) {
			this.StopCoroutine(_tooltipDelayEnumerator);
		}
		_tooltipDelayEnumerator = this.TooltipShowProcedure(tooltipFactory, tooltipType, targetTransform, preferedWidth, preferedHeight);
		this.StartCoroutine(_tooltipDelayEnumerator);
	}
	
	private System.Collections.IEnumerator TooltipShowProcedure(ITooltipFactory tooltipFactory, TooltipType tooltipType, Transform targetTransform, float preferedWidth, float preferedHeight) {
		// DestroyImmediate removes the previous tooltip at once, even if a hide only deactivated
		// it, so two tooltips never exist together.
		if(Tooltip != null) {
			UnityEngine.Object.DestroyImmediate(Tooltip.gameObject);
		}
		
		TooltipBehaviourBase tooltipPrefab = null;
		for(int i = 0; i < TooltipsPrefabs.Length; i++) {
			if(TooltipsPrefabs[i].TooltipModel == tooltipFactory.TooltipModel) {
                tooltipPrefab = TooltipsPrefabs[i].TooltipPrefab;
				break;
			}
		}
		
		if(tooltipPrefab == null) {
			Debug.LogError(string.Format("There is no prefab declared for tooltip {0}", tooltipFactory.TooltipModel));
            yield break;
		}
		
		// Tooltip is assigned before the wait, so a hide that cancels this coroutine during the
		// delay still finds and hides the new instance.
		Tooltip = tooltipFactory.CreateTooltip(tooltipPrefab, preferedWidth, preferedHeight);
        yield return new WaitForSecondsRealtime(0.25f);

        Tooltip.gameObject.SetActive(true);

		PositionTooltip(Tooltip.RectTransform, targetTransform);
		
		Tooltip.ShowTooltip();
	}
	
	public void HideTooltip() {	
		if(_tooltipDelayEnumerator != null) {
			this.StopCoroutine(_tooltipDelayEnumerator);
		}
		_tooltipDelayEnumerator = this.TooltipHideProcedure();
		this.StartCoroutine(_tooltipDelayEnumerator);
	}
	
	private System.Collections.IEnumerator TooltipHideProcedure() {
        // Even a zero real-time wait defers the rest to a later frame, so a ShowTooltip in the
        // same frame, such as entering a neighbouring element, stops this hide before it runs.
        yield return new WaitForSecondsRealtime(0f);

        if (Tooltip != null) {
			// The callback only deactivates the tooltip; the next show or Dispose destroys it.
			Tooltip.HideTooltip(DeactivateTooltipGameObject);
		}
	}
	
	private void DeactivateTooltipGameObject(TooltipBehaviourBase targetTooltip) {
		targetTooltip.gameObject.SetActive(false);
	}
	
	
	public void PositionTooltip(RectTransform tooltipTransform, Transform targetTransform) {
		Vector3 nextPos;
		if(targetTransform != null) {
			//force update tooltip rect size
			LayoutRebuilder.ForceRebuildLayoutImmediate(Tooltip.RectTransform);
			Canvas.ForceUpdateCanvases();
			nextPos = GetPositionFromTransform(tooltipTransform, targetTransform);
		}
		else {
			nextPos = GetPositionFromMouse(tooltipTransform);
		}
		
		tooltipTransform.localPosition = nextPos;
	}
	
	/// <summary>
	/// Puts the tooltip's left edge at the target's horizontal centre and its top edge under the
	/// target's bottom, both shifted by TooltipTransformOffset. Coordinates are in TooltipsHolder
	/// space, whose origin is taken as its centre. Example: width 200, pivot x 0.5, target centre x
	/// 300 and offset 0 give anchor 400 and right edge 500; with canvas max x 450 and margin 10 the
	/// anchor becomes 450 - 100 - 10 = 340, right edge 440.
	/// </summary>
	private Vector3 GetPositionFromTransform(RectTransform tooltipTransform, Transform targetTransform) {
		Bounds canvasBoundsLocal = new Bounds(Vector3.zero, (TooltipHolder as RectTransform).GetSize());
		Bounds targetBounds = targetTransform.GetBounds();
		
		if(targetTransform is RectTransform) {
			Vector3 localPivotPosition = WorldToLocalPointRectangle (targetTransform.position);
			// Moves from the target's pivot to the centre of its rectangle; for example, pivot x 0
			// with width 100 adds 50.
			localPivotPosition.x += targetBounds.size.x * (0.5f - (targetTransform as RectTransform).pivot.x);
			localPivotPosition.y += targetBounds.size.y * (0.5f - (targetTransform as RectTransform).pivot.y);
			targetBounds = new Bounds(localPivotPosition, targetBounds.size);
		}
		else {
			targetBounds = new Bounds(
				WorldToLocalPointRectangle (targetBounds.center),
				WorldToLocalPointRectangle (targetBounds.max) - WorldToLocalPointRectangle (targetBounds.min));
		}
		
		Vector2 anchor = targetBounds.center;
		anchor.x += tooltipTransform.GetWidth() * tooltipTransform.pivot.x + TooltipTransformOffset.x;
		anchor.y += -tooltipTransform.GetHeight() * (1f - tooltipTransform.pivot.y) + TooltipTransformOffset.y - targetBounds.extents.y;
				
		if(anchor.x + tooltipTransform.GetWidth() * (1-tooltipTransform.pivot.x) + TooltipScreenBorderMargin > canvasBoundsLocal.max.x) {
			anchor.x = canvasBoundsLocal.max.x - tooltipTransform.GetWidth() * (1-tooltipTransform.pivot.x) - TooltipScreenBorderMargin;
		}
		
		if(anchor.y - tooltipTransform.GetHeight() * tooltipTransform.pivot.y - TooltipScreenBorderMargin < canvasBoundsLocal.min.y) {
			// A tooltip that overflows the bottom is flipped above the target, with its bottom
			// edge at the target's top edge minus TooltipTransformOffset.y.
			anchor.y = targetBounds.center.y + tooltipTransform.GetHeight() * tooltipTransform.pivot.y - TooltipTransformOffset.y + targetBounds.extents.y;
        }

		return anchor;
	}
	
	private Vector2 WorldToLocalPointRectangle(Vector3 sourcePosition) {
		Vector2 rectPosition = RectTransformUtility.WorldToScreenPoint(Canvas.worldCamera, sourcePosition);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(TooltipHolder as RectTransform, rectPosition, Canvas.worldCamera, out rectPosition);
		return rectPosition;
	}
	
	
	private Vector3 GetPositionFromMouse(RectTransform tooltipTransform) {
		Vector2 anchor;
		Bounds canvasBoundsLocal = new Bounds(Vector3.zero, (TooltipHolder as RectTransform).GetSize());

		RectTransformUtility.ScreenPointToLocalPointInRectangle(TooltipHolder as RectTransform, (Vector2)Input.mousePosition, Canvas.worldCamera, out anchor);
		
		//force update tooltip rect size
		LayoutRebuilder.ForceRebuildLayoutImmediate(tooltipTransform);
		Canvas.ForceUpdateCanvases();
				
		// With the default offset (40, -15), the left edge sits 40 units right of the cursor and
		// the top edge 15 below it.
		anchor.x += tooltipTransform.GetWidth() * tooltipTransform.pivot.x + TooltipMouseOffset.x;
		anchor.y += -tooltipTransform.GetHeight() * (1f - tooltipTransform.pivot.y) + TooltipMouseOffset.y;

		// if out of bounds then move tooltip alittle higher and to the middle.
		bool isAnchoredUpByMouseOffsets = false;
		if(anchor.x + tooltipTransform.GetWidth() * (1-tooltipTransform.pivot.x) + TooltipScreenBorderMargin > canvasBoundsLocal.max.x) {
			anchor.x = canvasBoundsLocal.max.x - tooltipTransform.GetWidth() * (1-tooltipTransform.pivot.x) - TooltipScreenBorderMargin;
			// With the defaults this adds -35 + 15 = -20, putting the top edge MouseSize.y, that
			// is 35, below the cursor.
			anchor.y += -MouseSize.y - TooltipMouseOffset.y;
			isAnchoredUpByMouseOffsets = true;
		}
		
		if(anchor.y - tooltipTransform.GetHeight() * tooltipTransform.pivot.y - TooltipScreenBorderMargin < canvasBoundsLocal.min.y) {
			if(isAnchoredUpByMouseOffsets) {
				// Moves the tooltip above the cursor: with the defaults the top edge goes from 35
				// below the cursor to height + 7.5 above it, so the bottom edge ends 7.5 above the
				// cursor.
				anchor.y += MouseSize.y + tooltipTransform.GetHeight() - TooltipMouseOffset.y / 2f;
			}
			else {
				anchor.y = canvasBoundsLocal.min.y + tooltipTransform.GetHeight() * tooltipTransform.pivot.y + TooltipScreenBorderMargin;
			}
        }
		
		return anchor;
	}

    private void TryHideItemTooltip() {
        if (UiManager.Instance != null) { //check for null needed for unit tests
            UiManager.Instance.UiItemToolTip.HideItemTooltip();  //hides item tooltip since normal tooltips are in place of item tooltip
        }
    }

	public float FpsOverPlaytime { get; private set; }
	public int Cycles { get; private set; }

	/// <summary>
	/// One sample a minute: the FPS counter's current average is added up for the summary.
	/// </summary>
	public void CheckFPSAnalytics() {
		if (StaticTagFinder.FPSCounter == null) {
			return;
		}
		FpsOverPlaytime += StaticTagFinder.FPSCounter.AverageFrames;
		Cycles++;
	}
	
	public void AverageFPSAnalyticsSend() {
		// At least four samples are needed; with fewer, nothing is sent or logged.
		if(Cycles <= 3) {
			return;
		}

		float fpsResult = FpsOverPlaytime / Cycles;
		string fpsRange;
		
        //Values only max to 90
        float fps = fpsResult * 0.1f; //i save division performance
        if (fps > 9) {
            fpsRange = "> 90";
        } else {
            int helper = ((int)fps + 1);
            fpsRange = string.Format("< {0}", helper*10);
        }

        //Send
        string keyFPS = "FPS";
        if (!Application.isEditor) {
            Analytics.CustomEvent("AverageFPS", new Dictionary<string, object>
            {
                { keyFPS, fpsRange }
            });
        }

        Debug.Log("AverageFPS sent " + fpsResult);
    }

    void Update() {
        // Every frame each ambient channel, alpha included, is raised to the power 2.2 and
        // published as a global shader colour, so _AmbientSky, _AmbientEquator and _AmbientGround
        // follow changes to RenderSettings.
        Color sky = new Color(Mathf.Pow(RenderSettings.ambientSkyColor.r, 2.2f), Mathf.Pow(RenderSettings.ambientSkyColor.g, 2.2f), Mathf.Pow(RenderSettings.ambientSkyColor.b, 2.2f), Mathf.Pow(RenderSettings.ambientSkyColor.a, 2.2f));
        Shader.SetGlobalColor("_AmbientSky", sky);

        Color equator = new Color(Mathf.Pow(RenderSettings.ambientEquatorColor.r, 2.2f), Mathf.Pow(RenderSettings.ambientEquatorColor.g, 2.2f), Mathf.Pow(RenderSettings.ambientEquatorColor.b, 2.2f), Mathf.Pow(RenderSettings.ambientEquatorColor.a, 2.2f));
        Shader.SetGlobalColor("_AmbientEquator", equator);

        Color ground = new Color(Mathf.Pow(RenderSettings.ambientGroundColor.r, 2.2f), Mathf.Pow(RenderSettings.ambientGroundColor.g, 2.2f), Mathf.Pow(RenderSettings.ambientGroundColor.b, 2.2f), Mathf.Pow(RenderSettings.ambientGroundColor.a, 2.2f));
        Shader.SetGlobalColor("_AmbientGround", ground);
    }
}

/// <summary>
/// ShowTooltip reads the display status here; setting a type to false makes every request of that
/// type return early.
/// </summary>
public class UITooltipsParameters {
	public const float TooltipFadeInTime = 0;
	public const float TooltipFadeOutTime = 0;
	public const float TooltipHideDelay = 0;
	
	public static Dictionary<TooltipType, bool> TooltipTypesDisplayStatus = new Dictionary<TooltipType, bool>() {
		{ TooltipType.Hint, true },
		{ TooltipType.Information, true },
	};
	
	public static Dictionary<TooltipType, float> TooltipTypesShowDelay= new Dictionary<TooltipType, float>() {
		{ TooltipType.Hint, TooltipFadeInTime },
		{ TooltipType.Information, TooltipHideDelay },
	};
}
