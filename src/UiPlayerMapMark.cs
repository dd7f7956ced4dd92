/*
 * Map mark for a character that shows its avatar and an arrow turned to match the character's
 * facing plus the map's own rotation, with no hover hint.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiPlayerMapMark : UiMapMark
{
    public RectTransform ArrowPivot;

    Character _character;
    float _additionalRotation;

    public void SetCharacter(Character character)
    {
        _character = character;
        IconImage.sprite = character.Avatar;
        SetArrowRotation();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // no hint
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // no hint
    }

    public override void SetRotation(float desiredRotation)
    {
        base.SetRotation(desiredRotation);
        // Stored so that later arrow updates keep applying the map rotation.
        _additionalRotation = desiredRotation;
        SetArrowRotation();
    }

    void SetArrowRotation()
    {
        Quaternion rotation = _character.transform.rotation;
        // The yaw becomes a z-rotation with the opposite sign, minus the map rotation: yaw 90 and
        // map rotation 30 give z = -120. SetCharacter must have run first.
        ArrowPivot.transform.rotation = Quaternion.Euler(0, 0, -rotation.eulerAngles.y - _additionalRotation);
    }

}
