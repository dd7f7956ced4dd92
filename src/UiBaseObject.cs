/*
 * Base for UI elements that a global disabler can hide by category. Visibility rests on two flags,
 * WantToBeActive (set by subclasses) and CanBeActive (taken from the disabler), which
 * ChangeActivity combines according to Type. For StaticVisibleOnInteraction elements the disabler
 * does not deactivate the object; instead it sets the alpha of the images and texts under it,
 * caching each graphic's alpha the first time it is seen so it can be restored. Start copies the
 * serialized type and subscribes to the disabler; OnDestroy unsubscribes.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class UiBaseObject : MonoBehaviour, IUiHideable {

    /// <summary>
    /// Runtime category read by ChangeActivity and SubscribeToDisabler; copied from
    /// UiSelectableType in Start and in the subclass Initialize.
    /// </summary>
    public UiType Type { get; set; }

    [SerializeField]
    public UiType UiSelectableType;

    protected bool WantToBeActive = true;
    protected bool CanBeActive = true;

	/// <summary>
	/// Alpha per graphic as first seen by ChangeAlpha, used when alpha is restored.
	/// </summary>
	private Dictionary<Image, float> _images = new Dictionary<Image, float>();
	private Dictionary<Text, float> _texts = new Dictionary<Text, float>();
    private Dictionary<TextMeshProUGUI,float> _textMeshPros = new Dictionary<TextMeshProUGUI, float>();

	void Start () {
        Type = this.UiSelectableType;
        SubscribeToDisabler();
    }

    private void OnDestroy()
    {
        UnubsribeFromDisabler();
    }

    /// <summary>
    /// Sets CanBeActive from outside and reapplies visibility straight away.
    /// </summary>
    public void ChangeActivityPossibility(bool active)
    {
        CanBeActive = active;
        ChangeActivity();
    }

    protected virtual void ChangeActivity()
    {
        switch (Type)
        {
            case UiType.StaticVisible:
            case UiType.Dynamic:
                // Both flags must hold: wanting to be active while the disabler forbids it still
                // hides the object.
                gameObject.SetActive(WantToBeActive && CanBeActive);
                break;
            case UiType.StaticVisibleOnInteraction:
                // The object stays active whenever it is wanted; CanBeActive only affects the
                // alpha of its graphics below.
                gameObject.SetActive(WantToBeActive);
				float alphaTarget = CanBeActive ? 255f : 0f;
                // With readAlpha true the target is ignored and cached alphas are restored; with
                // it false every graphic gets alphaTarget.
                ChangeAlpha(transform, alphaTarget, CanBeActive);
                break;
            default:
                gameObject.SetActive(WantToBeActive);
                break;
        }
    }

	/// <summary>
	/// Each graphic's alpha is cached before any write, so the cache holds the value it had when
	/// first met; OverrideTextAlpha refreshes that value for texts changed later.
	/// </summary>
	protected void ChangeAlpha(Transform transform, float newAlpha, bool readAlpha)
    {
        List<Transform> allChilds = new List<Transform>();
        transform.GetAllChilds(ref allChilds);

        for (int x = 0; x < allChilds.Count; x++)
        {
            Transform currentTransform = allChilds[x];

            Image image;
            Text text;
            TextMeshProUGUI textMeshPro;
            if (currentTransform.TryGetComponent(out image))
            {
                if (!_images.ContainsKey(image))
                    _images.Add(image, image.color.a);

                // The key was just added if missing, so this branch always restores the cached
                // alpha when readAlpha is true.
                if (readAlpha && _images.ContainsKey(image))
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, _images[image]);
                }
                else
                {
                    image.color = new Color(image.color.r, image.color.g, image.color.b, newAlpha);
                }
            }

            if (currentTransform.TryGetComponent(out text))
            {
                if (!_texts.ContainsKey(text))
                    _texts.Add(text, text.color.a);

                if (readAlpha && _texts.ContainsKey(text))
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, _texts[text]);
                }
                else
                {
                    text.color = new Color(text.color.r, text.color.g, text.color.b, newAlpha);
                }
            }

            if (currentTransform.TryGetComponent(out textMeshPro))
            {
                if (!_textMeshPros.ContainsKey(textMeshPro))
                    _textMeshPros.Add(textMeshPro, textMeshPro.color.a);

                if (readAlpha && _textMeshPros.ContainsKey(textMeshPro))
                {
                    textMeshPro.color = new Color(textMeshPro.color.r, textMeshPro.color.g, textMeshPro.color.b, _textMeshPros[textMeshPro]);
                }
                else
                {
                    textMeshPro.color = new Color(textMeshPro.color.r, textMeshPro.color.g, textMeshPro.color.b, newAlpha);
                }
            }
        }
    }

	/// <summary>
	/// Updates the cached alpha of a text already seen so a later restore uses its current alpha;
	/// texts not yet cached are ignored.
	/// </summary>
	protected void OverrideTextAlpha(Text text)
	{
		if (_texts.ContainsKey(text))
			_texts[text] = text.color.a;
	}

    protected void OverrideTextAlpha(TextMeshProUGUI text)
	{
		if (_textMeshPros.ContainsKey(text))
			_textMeshPros[text] = text.color.a;
	}

	public void SubscribeToDisabler()
    {
        // Without a disabler nothing is subscribed and CanBeActive keeps its value; ChangeActivity
        // is not called either.
        if (StaticTagFinder.UiDisabler == null)
        {
            return;
        }

        StaticTagFinder.UiDisabler.SubscribeHideable(this);

        // Types with no case here keep their current CanBeActive before ChangeActivity applies it.
        switch (Type)
        {
            case UiType.StaticVisible:
                CanBeActive = StaticTagFinder.UiDisabler.IsStaticHideablesActive;
                break;
            case UiType.Dynamic:
                CanBeActive = StaticTagFinder.UiDisabler.IsDynamicHideablesActive;
                break;
            case UiType.StaticVisibleOnInteraction:
                CanBeActive = StaticTagFinder.UiDisabler.IsStaticInteractiveHideablesActive;
                break;
        }
        ChangeActivity();
    }

    public void UnubsribeFromDisabler()
    {
        if (StaticTagFinder.UiDisabler != null)
            StaticTagFinder.UiDisabler.UnsubscribeHideable(this);
    }
}
