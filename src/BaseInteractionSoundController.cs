/*
 * Drives one externally supplied AudioSource for an interaction. Reset binds the source, stops it
 * and picks a random clip from the subclass's pool, and it must run before UpdatePlaying, which
 * uses that source. UpdatePlaying, called repeatedly, plays while interacting, pauses while time
 * is stopped and stops otherwise. Reset marks the source paused, so the first play after Reset
 * goes through the paused branch.
 */
using UnityEngine;

public abstract class BaseInteractionSoundController : IPlayableInteractionSound

{
    AudioSource _audioSource;
    bool _isAudioPaused;
    /// <summary>
    /// Playback time captured at Reset or pause, truncated to whole seconds, and passed to Play
    /// when resuming.
    /// </summary>
    ulong _audioSourceTime;

    protected abstract AudioClip[] _audioClips { get; }

    public void Reset(AudioSource audioSource)
    {
        _audioSource = audioSource;
        _audioSource.Stop();
        _audioSource.clip = GetRandomAudioClip();
        _isAudioPaused = true;
        _audioSourceTime = (ulong)_audioSource.time;
    }

    public void UpdatePlaying(bool isInteracting)
    {
        if (isInteracting)
        {
            if (TimeController.IsTimeStopped())
            {
                if (_audioSource.isPlaying && _isAudioPaused == false)
                {
                    _audioSource.Pause();
                    _isAudioPaused = true;
                    _audioSourceTime = (ulong)_audioSource.time;
                }
            }
            else if (!_audioSource.isPlaying)
            {
                if (_isAudioPaused)
                {
                    _isAudioPaused = false;
                    _audioSource.Play(_audioSourceTime);
                }
                else
                {
                    _audioSource.Play();
                }
            }
        }
        else
        {
            _audioSource.Stop();
        }
    }

    private AudioClip GetRandomAudioClip()
    {
        int index = Random.Range(0, _audioClips.Length);
        return _audioClips[index];
    }
}
