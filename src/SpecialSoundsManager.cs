/*
 * Plays a morning clip when the castle hour reaches the day start hour and an evening clip at the
 * evening start hour. The check runs in an hourly callback registered with the core loop in Start.
 */
using UnityEngine;

public class SpecialSoundsManager : MonoBehaviour
{
    public AudioSource AudioSource;

    private void Start()
    {
        CoreLoop.Instance.RegisterHourAction(OnHourChange);
    }

    private void OnHourChange()
    {
        if (OtherConstants.DayStartHour == Castle.Hour)
        {
            Play(StaticTagFinder.GlobalSoundList.MorningClip);
        }
        else if (Castle.Hour == OtherConstants.EveningStartHour)
        {
            Play(StaticTagFinder.GlobalSoundList.EveningClip);
        }
    }

    private void Play(AudioClip audioClip)
    {
        // Stops any playing clip so the new clip replaces it instead of overlapping.
        if (AudioSource.isPlaying)
        {
            AudioSource.Stop();
        }

        AudioSource.clip = audioClip;
        AudioSource.Play();
    }
}
