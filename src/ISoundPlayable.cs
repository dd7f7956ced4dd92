/// <summary>
/// Plays a sound using the last clicked button's event data.
/// </summary>
public interface ISoundPlayable
{
    void PlaySoundOnClick(LastClickedButtonEventArgs lastClickedButtonEventArgs);
}
