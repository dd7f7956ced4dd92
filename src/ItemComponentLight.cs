/*
 * Light-source item component: an intensity plus guard distances for front, side and back at close
 * and far range; the back distances default to 0.
 */
using System;

[Serializable]
public class ItemComponentLight : ItemComponentBase
{
	public float LightIntensity;
	public float GuardCloseBack;
	public float GuardFarBack;
	public float GuardCloseFront = 20.0f;
	public float GuardCloseSide = 15.0f;
	public float GuardFarFront = 30.0f;
	public float GuardFarSide = 20.0f;

	public ItemComponentLight(ItemComponentType type)
		: base(type)
	{
	}

	public ItemComponentLight()
	{
	}
}
