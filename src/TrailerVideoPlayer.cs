/*
 * Plays a trailer clip and then runs a callback. StartTrailer stores the callback and starts Play.
 * Play prepares the clip, sends its audio to AudioSource, starts playback and fades it in, then
 * fades out once the video stops playing. While the video plays, Update lets a right-button hold
 * of StopTime seconds start the fade-out early. Every fade-out ends in StopVideo, which unmutes
 * audio, stops the player, deactivates the object and calls the stored callback.
 * _fadeInOutAudioSource is non-null during any fade, and this blocks a skip.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TrailerVideoPlayer : MonoBehaviour
{
    public AudioSource AudioSource;
    public VideoClip VideoClip;
    public VideoPlayer VideoPlayer;
    public RawImage Image;
    public Image SkippingCircle;
    public GameObject SkippingHolder;
    public CanvasGroup BlackMask;

    private const float StopTime = 1f;
    private const float LoadTime = 3f;
    private Coroutine _playCoroutine;
    private Coroutine _fadeInOutAudioSource;
    /// <summary>
    /// This is the game time when the right button was last up, and the hold length is measured
    /// from it.
    /// </summary>
    private float _holdTime;
    private Action _postTrailerAction;


    private void Update()
    {
        float timeLeft = Time.time - _holdTime;
        // A hold only counts while Play is running, the video is playing and no fade is active.
        // This blocks skipping during the fade-in and stops the fade-out from being restarted.
        bool keyPressed = Input.GetMouseButton(1) && _playCoroutine != null && VideoPlayer.isPlaying && _fadeInOutAudioSource == null;
        if (keyPressed)
        {
            SkippingCircle.fillAmount = timeLeft / StopTime;
            if (timeLeft >= StopTime)
            {
                Debug.Log("Player turned off video");
                // Starts the fade-out, and StopVideo runs when it ends.
                _fadeInOutAudioSource = StartCoroutine(FadeInOutAudioSource(false));
                SkippingHolder.SetActive(false);
            }
        }
        else
        {
            _holdTime = Time.time;
            SkippingCircle.fillAmount = 0;
        }
    }

    private void StopVideo()
    {
        Debug.Log("Stopping video");
        StaticTagFinder.AudioController.UnmuteAll();
        VideoPlayer.Stop();
        gameObject.SetActive(false);
        _postTrailerAction();
        Debug.Log("Video sequense finished");
    }

    public void StartTrailer(Action action)
    {
        _postTrailerAction = action;
        _playCoroutine = StartCoroutine(Play());
    }

    /// <summary>
    /// Over LoadTime seconds, percentage falls from 1 toward 0. For example, 1.5 s into a fade
    /// gives timeLeft 1.5 and percentage 0.5, so volume and mask alpha are both 0.5. Fading in
    /// raises the volume and clears the black mask, and fading out does the reverse.
    /// </summary>
    private IEnumerator FadeInOutAudioSource(bool fadingIn)
    {
        float timeLeft = LoadTime;
        float timeStart = Time.time;

        while (timeLeft > 0)
        {
            yield return null;

            timeLeft = LoadTime - (Time.time - timeStart);
            float percentage = timeLeft / LoadTime;
            AudioSource.volume = fadingIn ? 1 - percentage : percentage;
            BlackMask.alpha = fadingIn ? percentage : 1 - percentage;
        }

        // Sets the exact end values, whatever the last frame's step left behind.
        AudioSource.volume = fadingIn ? 1 : 0;
        BlackMask.alpha = fadingIn ? 0 : 1;

        if (!fadingIn)
        {
            StopVideo();
        }
        else
        {
            SkippingHolder.SetActive(true);
        }

        // Clearing the handle lets Update accept a skip once the fade-in has finished.
        _fadeInOutAudioSource = null;
    }

    private IEnumerator Play()
    {
        if (VideoClip != null)
        {
            Debug.Log("Video was not null");
            VideoPlayer.playOnAwake = false;
            VideoPlayer.clip = VideoClip;
            AudioSource.playOnAwake = false;
            AudioSource.Pause();
            // Routes audio track 0 through AudioSource so the fades control the trailer's sound.
            VideoPlayer.EnableAudioTrack(0, true);
            VideoPlayer.SetTargetAudioSource(0, AudioSource);
            VideoPlayer.Prepare();

            float timeStarted = Time.time;

            bool debugShown = false;
            // Waits at most 5 s of game time for preparation.
            while (!VideoPlayer.isPrepared && Time.time - timeStarted < 5f)
            {
                yield return null;
                if (!debugShown)
                {
                    Debug.Log("Waiting for video to be prepared");
                    debugShown = true;
                }
            }

            // If the 5 s limit ran out, the loading screen is hidden and StopVideo still runs the
            // callback.
            if (Time.time - timeStarted >= 5)
            {
                Debug.Log("Video was not prepared");
                StaticTagFinder.LoadingScreen.Hide(() => { });
                StopVideo();
                yield break;
            }

            Debug.Log("Video prepared");

            Image.texture = VideoPlayer.texture;

            yield return new WaitForSeconds(0.5f);

            VideoPlayer.Play();

            // Mutes the other audio while the trailer plays, and StopVideo unmutes it.
            StaticTagFinder.AudioController.MuteAll();
            Debug.Log("Hideing loading screen");
            StaticTagFinder.LoadingScreen.Hide(() => { });
            _fadeInOutAudioSource = StartCoroutine(FadeInOutAudioSource(true));

            Image.color = Color.white;

            AudioSource.Play();

            debugShown = false;
            // Polls once per frame until the player reports it is no longer playing.
            while (VideoPlayer.isPlaying)
            {
                if (!debugShown)
                {
                    Debug.Log("Video is playing");
                    debugShown = true;
                }
                yield return null;
            }

            Debug.Log("Video finished, fadeing out");
            _fadeInOutAudioSource = StartCoroutine(FadeInOutAudioSource(false));
        }
        else
        {
            StaticTagFinder.LoadingScreen.Hide(() => { });
            StopVideo();
        }
    }
}
