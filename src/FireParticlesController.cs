/*
 * Switches a fire effect on and off. The fire particle objects are toggled directly. The smoke
 * systems are shifted vertically and recoloured: reddish hues are swapped for a chosen colour when
 * the fire goes off, and the original colour-over-lifetime is restored when it comes back.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireParticlesController : ParticleTimeController
{
	private class StoredColorInfo
	{
		public ParticleSystem.MinMaxGradient MinMaxGradient;

		/// <summary>
		/// Replaces only hues below 0.13 or above 0.88, the red end of the hue circle. For example,
		/// red at hue 0 is replaced, while blue near 0.67 is kept.
		/// </summary>
		private Color SetColor(Color col, Color newColor)
		{
			Color.RGBToHSV(col, out var H, out var _, out var _);
			if (H < 0.13f || H > 0.88f)
			{
				return newColor;
			}
			return col;
		}

		private void SetColor(Gradient gradient, Color newColor)
		{
			// colorKeys returns an array copy, so the edited keys must be assigned back for the
			// change to take effect.
			GradientColorKey[] colorKeys = gradient.colorKeys;
			for (int i = 0; i < colorKeys.Length; i++)
			{
				colorKeys[i].color = SetColor(colorKeys[i].color, newColor);
			}
			gradient.colorKeys = colorKeys;
		}

		/// <summary>
		/// MinMaxGradient is a struct held in this field. Colour modes get their values replaced,
		/// while gradient modes have their Gradient objects' keys edited.
		/// </summary>
		public void SwitchColor(Color switchColor)
		{
			if (MinMaxGradient.mode == ParticleSystemGradientMode.Color)
			{
				MinMaxGradient.color = SetColor(MinMaxGradient.color, switchColor);
			}
			else if (MinMaxGradient.mode == ParticleSystemGradientMode.TwoColors)
			{
				MinMaxGradient.colorMin = SetColor(MinMaxGradient.colorMin, switchColor);
				MinMaxGradient.colorMax = SetColor(MinMaxGradient.colorMax, switchColor);
			}
			else if (MinMaxGradient.mode == ParticleSystemGradientMode.Gradient)
			{
				SetColor(MinMaxGradient.gradient, switchColor);
			}
			else if (MinMaxGradient.mode == ParticleSystemGradientMode.TwoGradients)
			{
				SetColor(MinMaxGradient.gradientMin, switchColor);
				SetColor(MinMaxGradient.gradientMax, switchColor);
			}
		}
	}

	public List<ParticleSystem> SmokeParticlesParents;

	/// <summary>
	/// Per-smoke-system original colours, indexed like SmokeParticlesParents.
	/// </summary>
	private StoredColorInfo[] _smokeParticlesStoredColors;

	/// <summary>
	/// Per-smoke-system recoloured versions, built once on the first disable and reused afterwards.
	/// </summary>
	private StoredColorInfo[] _smokeParticlesSwitchedColors;

	public List<ParticleSystem> FireParticlesParents;

	/// <summary>
	/// Added to Y on disable and subtracted on enable. With the default −10, disabling moves the
	/// smoke down 10 units and enabling moves it back.
	/// </summary>
	public int ChangeSmokeYPosOnDisableDistance = -10;

	public Color SmokeParticlesSwitchHue = new Color32(25, 25, 25, byte.MaxValue);

	private void StoreColor(int index, ParticleSystem.ColorOverLifetimeModule colorModule)
	{
		if (_smokeParticlesStoredColors[index] == null)
		{
			_smokeParticlesStoredColors[index] = new StoredColorInfo();
		}
		_smokeParticlesStoredColors[index].MinMaxGradient = colorModule.color;
	}

	public override void SetActive(bool active)
	{
		// Returning early on an unchanged state keeps the position shift from being applied twice
		// in the same direction.
		if (active == IsActive)
		{
			return;
		}
		IsActive = active;
		if (SmokeParticlesParents != null)
		{
			for (int i = 0; i < SmokeParticlesParents.Count; i++)
			{
				Vector3 position = SmokeParticlesParents[i].transform.position;
				if (!active)
				{
					position.y += ChangeSmokeYPosOnDisableDistance;
				}
				else
				{
					position.y -= ChangeSmokeYPosOnDisableDistance;
				}
				SmokeParticlesParents[i].transform.position = position;
				// Particle modules are structs that write through to their system, so assigning
				// color here changes the smoke.
				ParticleSystem.ColorOverLifetimeModule colorOverLifetime = SmokeParticlesParents[i].colorOverLifetime;
				// On disable, the original colour is saved on first use and the switched copy is
				// applied.
				if (!active)
				{
					if (_smokeParticlesStoredColors[i] == null)
					{
						_smokeParticlesStoredColors[i] = new StoredColorInfo();
						_smokeParticlesStoredColors[i].MinMaxGradient = colorOverLifetime.color;
					}
					if (_smokeParticlesSwitchedColors[i] == null)
					{
						_smokeParticlesSwitchedColors[i] = new StoredColorInfo();
						_smokeParticlesSwitchedColors[i].MinMaxGradient = colorOverLifetime.color;
						_smokeParticlesSwitchedColors[i].SwitchColor(SmokeParticlesSwitchHue);
					}
					else
					{
						UnityEngine.Debug.LogErrorFormat("Stored particles switched colors are null in object {0}, root: {1}", base.gameObject.name, base.transform.root.gameObject.name);
					}
					colorOverLifetime.color = _smokeParticlesSwitchedColors[i].MinMaxGradient;
				}
				else if (_smokeParticlesStoredColors[i] != null)
				{
					colorOverLifetime.color = _smokeParticlesStoredColors[i].MinMaxGradient;
				}
				else
				{
					UnityEngine.Debug.LogErrorFormat("Stored particles colors are null in object {0}, root: {1}", base.gameObject.name, base.transform.root.gameObject.name);
				}
			}
		}
		if (FireParticlesParents == null)
		{
			return;
		}
		for (int j = 0; j < FireParticlesParents.Count; j++)
		{
			FireParticlesParents[j].gameObject.SetActive(active);
		}
	}

	private void Awake()
	{
		// Both arrays are sized before base.Awake runs, matching the smoke list length.
		if (SmokeParticlesParents != null)
		{
			_smokeParticlesStoredColors = new StoredColorInfo[SmokeParticlesParents.Count];
			_smokeParticlesSwitchedColors = new StoredColorInfo[SmokeParticlesParents.Count];
		}
		base.Awake();
	}
}
