/*
 * Shows a perks tooltip for the character's profession while the pointer is over this element. The
 * tooltip is built from the CharacterBaseData last passed to SetProfessionTooltip, so nothing
 * shows before that call. The handler remembers the tooltip it opened, and a new unit selection
 * hides it only if the manager's current tooltip is still that one.
 */
using UnityEngine;using UnityEngine.EventSystems;public class UiCharacterProfessionTooltipHandler:MonoBehaviour,IPointerEnterHandler,IPointerExitHandler{
    TooltipBehaviourBase _tooltip;ITooltipFactory _characterPerkInfoTooltipFactory;
    void Start(){UnitsManager.OnUnitSelected+=HideTooltipIfItVisible;}void OnDestroy(){UnitsManager.OnUnitSelected-=HideTooltipIfItVisible;}
    public void SetProfessionTooltip(CharacterBaseData characterBaseData){_characterPerkInfoTooltipFactory=new CharacterPerksInfoTooltipFactory(characterBaseData);}
    public void OnPointerEnter(PointerEventData eventData){if(_characterPerkInfoTooltipFactory!=null){StaticTagFinder.TooltipManager.ShowTooltip(_characterPerkInfoTooltipFactory);_tooltip=StaticTagFinder.TooltipManager.Tooltip;}}
    public void OnPointerExit(PointerEventData eventData){HideTooltip();}void HideTooltip(){StaticTagFinder.TooltipManager.HideTooltip();_tooltip=null;}
    void HideTooltipIfItVisible(Character selectedCharacter){TooltipBehaviourBase actualTooltip=StaticTagFinder.TooltipManager.Tooltip;if(_tooltip!=null&&actualTooltip!=null&&actualTooltip==_tooltip){HideTooltip();}}
}
