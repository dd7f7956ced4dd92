/*
 * Points the inherited slot animation at the equipment icon and asks EquipmentSlot whether the
 * pointer is over it.
 */
using UnityEngine.UI;

public class EquipmentSlotAnimator : InventorySlotAnimator
{
    public Image EqSlotItemImage;
    public EquipmentSlot EqSlot;

    public override Image ImageToAnimate
    {
        get { return EqSlotItemImage; }
    }

    protected override bool IsPointerOnCurrentSlot()
    {
        return EqSlot.IsPointerOverUi();
    }
}
