/*
 * Drives one row of the node trigger editor: a name label, an input field holding a trigger
 * effect's SpecialExpression, and an optional icon button. Init is for plain effects and hides the
 * icon. InitForSetIcon is for SetIcon and ShowMapMark effects and shows an icon taken from the
 * speaker's data at the effect's Index. Editing the field writes SpecialExpression and recomputes
 * the field colour and tooltip, where "-1" marks the effect as not used. Selecting the field or
 * pointing at the row highlights, in the trigger window, the requirements the expression refers
 * to. Leaving the row ends the highlight only while no input field is active.
 */
using static EditorSTF;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiTriggerEffectInput : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Color DefaultColor;
    public Color NotUsedColor;
    public UiInteractionButton UiButtonIcon;
    public TMP_InputField InputField;
    public TMP_Text NameText;
    public UiTextTooltip UiTextTooltip;

    private UiNodeTriggerEditorWindow _controller;
    private TriggerElement _triggerEffect;

    private TextEventSpeaker _textEventSpeaker;
    private InteractiveSpeaker _interactiveSpeaker;
    private PileObjectSpeaker _pileSpeaker;

    public void Init(TriggerElement triggerEffect, UiNodeTriggerEditorWindow controller)
    {
        _triggerEffect = triggerEffect;
        _controller = controller;
        UiButtonIcon.gameObject.SetActive(false);

        InputField.text = triggerEffect.SpecialExpression;
        switch (triggerEffect.TriggerEfectType)
        {
            case TriggerEffectType.HideMapMark:
                NameText.text = "Hide map mark";
                // A HideMapMark row is only visible when the current speaker has marks and is not
                // a scavenge spawner; otherwise the whole row is deactivated.
                gameObject.SetActive(_controller.HasCurrentSpeakerAnyMarks() && !_controller.IsCurrentSpeakerScavengeSpawner());
                break;
            default:
                // Every other effect type is labelled with its enum name passed through
                // ToProperCase.
                NameText.text = triggerEffect.TriggerEfectType.ToString().ToProperCase();
                break;
        }
    }

    public void InitForSetIcon(TriggerElement triggerEffect, UiNodeTriggerEditorWindow controller, ObjectSpeaker objectSpeaker)
    {
        // Each cast gives null unless the speaker is of that type, and the ShowMapMark branch
        // below tries text event, then pile, then interactive.
        _textEventSpeaker = objectSpeaker as TextEventSpeaker;
        _interactiveSpeaker = objectSpeaker as InteractiveSpeaker;
        _pileSpeaker = objectSpeaker as PileObjectSpeaker;

        _triggerEffect = triggerEffect;
        _controller = controller;

        switch (triggerEffect.TriggerEfectType)
        {
            case TriggerEffectType.SetIcon:
                if (_textEventSpeaker != null)
                {
                    // Index must be a valid position in InteractiveButtonIconPaths; when the
                    // speaker is not a text event, the icon keeps the sprites it already had.
                    UiButtonIcon.SetButtonSprites(_textEventSpeaker.TextEventTriggerData.InteractiveButtonIconPaths[triggerEffect.Index]);
                }

                NameText.text = $"Set icon ({triggerEffect.Index})";
                break;
            case TriggerEffectType.ShowMapMark:
                if (_textEventSpeaker != null)
                {
                    UiButtonIcon.SetButtonSprites(_textEventSpeaker.TextEventTriggerData.MapMarks[triggerEffect.Index].IconPaths);
                }

                else if (_pileSpeaker != null)
                {
                    UiButtonIcon.SetButtonSprites(_pileSpeaker.PileBaseData.MapMarks[triggerEffect.Index].IconPaths);
                }

                else if (_interactiveSpeaker != null)
                {
                    UiButtonIcon.SetButtonSprites(_interactiveSpeaker.InteractiveBaseData.MapMarks[triggerEffect.Index].IconPaths);
                }
                
                break;
        }

        // The ShowMapMark label is set here whatever the speaker type is, even when no icon was
        // assigned above.
        if (triggerEffect.TriggerEfectType == TriggerEffectType.ShowMapMark)
        {
            NameText.text = $"Show map mark ({triggerEffect.Index})";
        }

        // The icon button is shown for every effect set up through this method.
        UiButtonIcon.gameObject.SetActive(true);
        InputField.text = triggerEffect.SpecialExpression;
    }

    private void SetInputFieldColor()
    {
        // This is an exact string comparison, so "-1" marks the effect as unused but " -1" or
        // "-1.0" do not.
        InputField.image.color = _triggerEffect.SpecialExpression == "-1" ? NotUsedColor : DefaultColor;
    }

    public void UpdateSpecialExpression(string input)
    {
        _triggerEffect.SpecialExpression = input;
        // Colour and tooltip are recomputed from the newly stored expression.
        SetInputFieldColor();
        SetTooltip();
    }

    private void HighlightAssociatedRequirements()
    {
        // The arguments parsed out of the expression are what the trigger window highlights among
        // its requirements.
        var usedRequirements = RpnEvaluate.GetAllArgumentsFromExpression(_triggerEffect.SpecialExpression);
        EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.HighlightRequirements(usedRequirements);
    }

    private void SetTooltip()
    {
        if (_triggerEffect.SpecialExpression == "-1")
        {
            // The tooltip tag is given plain text, shown as the tooltip for each of the two
            // states.
            UiTextTooltip.TooltipTranslationTag = "Effect is not used when set to '-1'";
        }
        else
        {
            UiTextTooltip.TooltipTranslationTag = "Used requirements will be highlighted on input field selected or mouse over this label";
        }
    }

    public void SelectInputField()
    {
        // This sets the shared flag that OnPointerExit checks, so the highlight stays while the
        // field is focused.
        EditorHotkeysController.IsInputFieldActive = true;
        HighlightAssociatedRequirements();
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    /// <summary>
    /// IPointerEnterHandler callback
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        HighlightAssociatedRequirements();
    }

    /// <summary>
    /// IPointerExitHandler callback
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        // While any input field is active, the highlight is left in place when the pointer leaves
        // the row.
        if (!EditorHotkeysController.IsInputFieldActive)
        {
            EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.EndHighlightingRequirements();
        }
    }

}
