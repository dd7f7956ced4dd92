using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base row of the editor's property labels that stands for one speaker in the scene. Hovering the
/// row highlights it and outlines its speaker; subclasses decide what a click does.
/// </summary>
public class UiLabelItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public TextMeshProUGUI Name;
    public Image Background;
    public Sprite DefaultSprite;
    public Sprite HighlightedSprite;

    /// <summary>
    /// The speaker the row stands for; set by the subclasses' Init.
    /// </summary>
    protected ObjectSpeaker _labelSpeaker;

    /// <summary>
    /// Rewrites the row's texts from changing data. The base row's text is fixed at Init, so
    /// there is nothing to rewrite here.
    /// </summary>
    public virtual void UpdateValues()
    {
    }

    public virtual void HighlightOn()
    {
        if (Background != null && HighlightedSprite != null)
        {
            Background.sprite = HighlightedSprite;
        }

        if (_labelSpeaker != null)
        {
            _labelSpeaker.SetPreSelectedHighlight();
        }
    }

    /// <summary>
    /// A selected speaker goes back to the selected outline, any other to the default one.
    /// </summary>
    public virtual void HighlightOff()
    {
        if (Background != null && DefaultSprite != null)
        {
            Background.sprite = DefaultSprite;
        }

        if (_labelSpeaker != null)
        {
            if (_labelSpeaker.IsSelected)
            {
                _labelSpeaker.SetSelectedHighlight();
            }
            else
            {
                _labelSpeaker.SetDefaultHighlight();
            }
        }
    }

    /// <summary>
    /// Moves the editor camera so the row's speaker is in the middle of the view.
    /// </summary>
    public void CenterOnLabelSpeaker()
    {
        if (_labelSpeaker != null)
        {
            _labelSpeaker.CenterCamera();
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        HighlightOn();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        HighlightOff();
    }

    /// <summary>
    /// The base row takes no action on a click; subclasses select or centre on their speaker.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
    }
}
