/*
 * Follows weather changes. Init subscribes to the weather manager once, and repeat calls return
 * early. A change to rain or storm plays the rain particles and sets the static IsRainOrStorm
 * flag, while any other weather stops them and clears it.
 */
using UnityEngine;

public class RainController : MonoBehaviour
{
    public static bool IsRainOrStorm;
    
    public bool DebugStartRain;
    public ParticleSystem RainEffect;

    private bool _initialized;

    public void Init()
    {
        if (_initialized)
        {
            return;
        }

        _initialized = true;
        StaticTagFinder.WeatherManager.OnWeatherChanged += TryChangeRainActivity;
    }

    private void TryChangeRainActivity(WeatherState weather)
    {
        if (weather == WeatherState.Rain || weather == WeatherState.Storm)
        {
            StartRain();
        }
        else
        {
            StopRain();
        }
    }

    public void StartRain()
    {
        IsRainOrStorm = true;
        RainEffect.Play();
    }

    public void StopRain()
    {
        IsRainOrStorm = false;
        RainEffect.Stop();
    }
}
