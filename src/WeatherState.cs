/// <summary>
/// Weather of the current day. Saves keep it as its int value (WeatherSaveGameRow), the console
/// sets it by int, and GlobalSoundList.WeatherStateAmbiance is indexed by it, so add new values at
/// the end. None is never set as weather.
/// </summary>
public enum WeatherState
{
    None,
    Dry,
    Sunny,
    Cloudy,
    Rain,
    Storm,
    StormNoRain,
    ClearSky,
}
