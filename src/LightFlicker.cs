/*
 * Flickers a light by driving its intensity and range from one Perlin noise value per physics
 * step, so both rise and fall together.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightFlicker : MonoBehaviour
{
	public float MinIntensity = 2f;

	public float MaxIntensity = 3f;

	public float MinRange = 10f;

	public float MaxRange = 30f;

	public float AccelerateTime = 0.2f;

	private float random;

	private float _timePassed;

	private float currentIntensity = 1f;

	private float currentRange = 10f;

	private Light _light;

	private void Start()
	{
		// A per-instance noise offset keeps neighbouring lights out of step.
		random = Random.Range(0f, 65535f);
		_light = GetComponent<Light>();
		currentIntensity = _light.intensity;
		currentRange = _light.range;
		// Applies a first value straight away.
		FixedUpdate();
	}

	private void FixedUpdate()
	{
		_timePassed += Time.deltaTime;
		float t = Mathf.PerlinNoise(random, _timePassed * AccelerateTime);
		_light.intensity = Mathf.Lerp(MinIntensity, MaxIntensity, t);
		_light.range = Mathf.Lerp(MinRange, MaxRange, t);
	}
}
