/*
 * Persistent loading overlay that fades a CanvasGroup in and out, running a callback when each
 * fade ends. Showing activates the holder at once and then fades in; hiding fades out, deactivates
 * the holder and fires the fade-out event before the caller's callback. Actions queued while the
 * overlay is visible wait for that fade-out.
 */
using System;
using System.Collections;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : DontDestroyOnLoadStaticTagFinderObject
{
	public GameObject Holder;
	public TextMeshProUGUI BottomText;

	public Sprite BaseGameLogo;
	public Sprite PrologueLogo;
	public Image LogoImage;
	public CanvasGroup Mask;

	public LoadingHintsManager LoadingHintsManager;
	
	private const float FadeTime = 0.75f;
	private const float FrameTime = 0.0166f;
	
	public bool IsOnScreen => Holder.activeSelf;

	event Action OnLoadingScreenFadeOut;

	protected override DontDestroyOnLoadStaticTagFinderObjectType _myType =>
		DontDestroyOnLoadStaticTagFinderObjectType.LoadingScreen;

	void Start()
	{
		LogoImage.sprite = PetsManager.IsPtaki ? PrologueLogo : BaseGameLogo;
	}

	public void ShowLoadingScreen(Action postLoadingScreenShowAction)
	{
		SetBottomText();

		ShowLoadingScreen();
		StartCoroutine(ShowScreen(false, postLoadingScreenShowAction));
	}

	public void ShowLoadingScreen()
	{
		Holder.SetActive(true);
	}

	void SetBottomText()
	{
		BottomText.text = LoadingHintsManager.GetProperTranslatedHint();
	}

	IEnumerator ShowScreen(bool fadeOut, Action action)
	{
		float timeLeft = FadeTime;
        
		//multiple to start flash and make it smoother
		while (timeLeft > 0)
		{
			// Real-time steps ignore Time.timeScale: 0.75 over steps of 0.0166 takes 46 steps,
			// about 0.76 s, and the last in-loop alpha steps past the 0 to 1 range, hence the snap
			// below.
			yield return new WaitForSecondsRealtime(FrameTime);
			timeLeft -= FrameTime;
			Mask.alpha = fadeOut ? timeLeft / FadeTime : 1 - timeLeft / FadeTime;
		}
		
		Mask.alpha = fadeOut ? 0 : 1;

		if (fadeOut)
		{
			Hide();
			OnLoadingScreenFadeOut?.Invoke();
		}

		action?.Invoke();
	}


	public void Hide()
	{
		Holder.SetActive(false);
	}
	public void Hide(Action postStopAction)
	{
		StartCoroutine(ShowScreen(true, postStopAction));
	}
	public void AddOrInvokeOnLoadingSceenFadeOutAction(Action action)
	{
		// Handlers added here stay subscribed after the event fires, so they run on every later
		// fade-out until removed.
		if (!IsOnScreen)
		{
			action();
		}
		else
		{
			OnLoadingScreenFadeOut += action;
		}
	}

	public void RemoveOnLoadingSceenFadeOutAction(Action action)
	{
		if (OnLoadingScreenFadeOut != null)
			OnLoadingScreenFadeOut -= action;
	}
}
