/*
 * Starts screen fades from FadeParams presets. InitFade copies the settings, picks the standard or
 * a custom UiFade, and chains fade-in, fade-out and their end callbacks, or passes a time skip to
 * TimeSkipController. It then updates the pause state.
 */
using System;
using UnityEngine;

public class FadeController : MonoBehaviour
{
	public FadeParams DeadCharacterOnScavenge;
	public FadeParams StayInCastleFade;
	public FadeParams StartNightChoices;
	public FadeParams ScavengeEnd;
	public FadeParams EndGame;

	[Header("w poniższym przypadku system może pominąć pewne pola")]
    public FadeParams SkipTimeFade;
    public TimeSkipController TimeSkipController;

	public UiFade StandardUiFade;

	public void InitFade(FadeParams settings, Action fadeOutEndAction = null, Action fadeInEndAction = null, UiFade customUiFade = null, bool forceDisableFadeOut = false)
	{
		var fadeOutEndActions = new Action[] { fadeOutEndAction };

		if (settings.GiveControlToPlayerAtEnd)
			fadeOutEndActions.AddAction(GiveControlToPlayer);

		if (customUiFade == null)
			customUiFade = StandardUiFade;

		// The copy lets forceDisableFadeOut turn the fade-out off without changing the shared
		// preset.
		FadeParams newSettings = new FadeParams(settings);

		if (forceDisableFadeOut)
			newSettings.FadeOut = false;

		customUiFade.SetSettings(newSettings);

		if (!newSettings.TimeSkip)
		{
			// With both fades on, the fade-out is started from the fade-in's end callbacks, after
			// fadeInEndAction.
			if (newSettings.FadeIn && newSettings.FadeOut)
			{
				customUiFade.InitFadeIn(newSettings.FadeInTransitionTime, new Action[] { fadeInEndAction, () => {
					customUiFade.InitFadeOut(newSettings.FadeOut, fadeOutEndActions);
				} });
			}
			else if (newSettings.FadeIn && !newSettings.FadeOut)
				customUiFade.InitFadeIn(settings.FadeInTransitionTime, new Action[] { fadeInEndAction });
			else if (!newSettings.FadeIn && newSettings.FadeOut)
				customUiFade.InitFadeOut(newSettings.FadeOut, fadeOutEndActions);
		}
		else
			if (newSettings.FadeIn)
		{
			// In time-skip mode only fadeInEndAction is passed on, and nothing starts unless
			// FadeIn is set.
			Debug.Log("TimeSkip");
			TimeSkipController.InitTimeSkip(new Action[] { fadeInEndAction });
        }

		TimeController.UpdatePauseState();
	}

	/// <summary>
	/// Reports only the standard fade, not a custom one passed to InitFade.
	/// </summary>
	public bool IsFadeRunning()
	{
		return StandardUiFade.IsFadeRunning();
	}

	void GiveControlToPlayer()
	{
		CameraSystem.UnblockCamera();
	}
}
