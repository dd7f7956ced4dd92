/*
 * Editor toolbar button whose sprites are driven by pointer events from a ButtonEventListener.
 * Enter, exit, down and up swap the background sprite, and the icon in Icon mode. A click toggles
 * IsPressed, or forces it true for group members, then raises OnButtonClicked so a group can
 * switch other buttons off through SetButtonPressedState. RenderType chooses at Start whether the
 * icon or the text child is shown.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiEditorInteractionButton : MonoBehaviour 
{
    public event Action<UiEditorInteractionButton> OnButtonClicked;

    public Image BackgroundImage;
    public Sprite DefaultBackground;
    public Sprite HighlightedBackground;
    public Sprite PressedBackground;
    public Sprite SelectedBackground;

    public EditorInteractionButtonType RenderType;
    public Image IconImage;
    public Sprite DefaultIcon;
    public Sprite HighlightedIcon;
    public TextMeshProUGUI TMPText;
    public string TextInside;

    public ButtonEventListener ButtonEventListener; 

    public bool IsPressed { get; private set; }
    /// <summary>
    /// Set only by SetAsGroupMember; group members stay pressed on repeated clicks instead of
    /// toggling.
    /// </summary>
    public bool IsGroupMember { get; private set; }

    private bool _isMouseOverButton = false;
    /// <summary>
    /// When false, hover sprites apply even while pressed and mouse-up never shows the selected
    /// sprite.
    /// </summary>
    public bool CanBeSelected = true;


    private void Start()
    {
        SetGameObjectActivityByRenderType();

        // ButtonEventListener must be assigned before Start; OnDestroy removes the same five
        // handlers.
        ButtonEventListener.OnPointerEnter += PointerEnterHandler;
        ButtonEventListener.OnPointerExit += PointerExitHandler;
        ButtonEventListener.OnPointerLeftDown += PointerLeftDownHandler;
        ButtonEventListener.OnPointerLeftUp += PointerLeftUpHandler;
        ButtonEventListener.OnPointerLeftClick += PointerLeftClickHandler;
    }

    private void OnDestroy()
    {
        ButtonEventListener.OnPointerEnter -= PointerEnterHandler;
        ButtonEventListener.OnPointerExit -= PointerExitHandler;
        ButtonEventListener.OnPointerLeftDown -= PointerLeftDownHandler;
        ButtonEventListener.OnPointerLeftUp -= PointerLeftUpHandler;
        ButtonEventListener.OnPointerLeftClick -= PointerLeftClickHandler;
    }

    private void SetGameObjectActivityByRenderType()
    {
        switch (RenderType)
        {
            // RenderType values other than these two leave both children as they are.
            case EditorInteractionButtonType.Icon:                
                SetIconRenderModeByState(true);             
                break;
            case EditorInteractionButtonType.Text:
                TMPText.text = TextInside;
                SetIconRenderModeByState(false);
                break;
        }
    }

    private void SetIconRenderModeByState(bool state)
    {
        IconImage.gameObject.SetActive(state);
        TMPText.gameObject.SetActive(!state);
    }

    private void PointerEnterHandler()
    {
        _isMouseOverButton = true;
        // A pressed button that can be selected keeps its selected look while hovered.
        if (!IsPressed || !CanBeSelected)
        {
            BackgroundImage.sprite = HighlightedBackground;
            if (RenderType == EditorInteractionButtonType.Icon)            
                IconImage.sprite = HighlightedIcon;            
        }      
    }

    private void PointerExitHandler()
    {
        _isMouseOverButton = false;
        if (!IsPressed || !CanBeSelected)
        {
            BackgroundImage.sprite = DefaultBackground;
            if (RenderType == EditorInteractionButtonType.Icon)
                IconImage.sprite = DefaultIcon;                 
        }
        else        
            BackgroundImage.sprite = SelectedBackground;        
    }

    private void PointerLeftDownHandler()
    {
        // A group member that is already pressed keeps its sprite on press-down.
        if (!IsPressed || !IsGroupMember)        
            BackgroundImage.sprite = PressedBackground;       
    }

    private void PointerLeftUpHandler()
    {
        // Mouse-up outside the button changes nothing; inside, an unpressed selectable button
        // shows selected, otherwise non-group buttons fall back to highlighted.
        if (_isMouseOverButton)
        {
            if (!IsPressed && CanBeSelected)            
                BackgroundImage.sprite = SelectedBackground;
            
            else if(!IsGroupMember)            
                BackgroundImage.sprite = HighlightedBackground;            
        }
    }

    private void PointerLeftClickHandler()
    {
        // Example: a standalone pressed button becomes unpressed on click, while a pressed group
        // member stays pressed.
        IsPressed = IsGroupMember ? true : !IsPressed;
        OnButtonClicked?.Invoke(this);
    }

    public void TurnOnButton()
    {
        SetButtonPressedState(true);
    }

    public void TurnOffButton()
    {
        SetButtonPressedState(false);
    }

    /// <summary>
    /// Sets the state and sprites directly without raising OnButtonClicked, so a group can call it
    /// without re-entering its own handler.
    /// </summary>
    public void SetButtonPressedState(bool state)
    {
        IsPressed = state;

        BackgroundImage.sprite = state ? SelectedBackground : DefaultBackground;

        if (RenderType == EditorInteractionButtonType.Icon)        
            IconImage.sprite = state ? HighlightedIcon : DefaultIcon;

    }

    public void SetAsGroupMember()
    {
        IsGroupMember = true;
        CanBeSelected = true;
    }

}
