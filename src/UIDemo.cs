/*
 * Drives a demo end screen. When enabled, it switches to the win preview music, stops the weather
 * audio and grants an onboarding achievement. Its button handlers open store pages or return to
 * the main menu.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UiDemo : MonoBehaviour
{
    private const string _STEAM_BUY_LINK = "https://store.steampowered.com/app/1167140/Gloria_Victis_Siege/";
    private const string _EPIC_BUY_LINK = "https://www.epicgames.com/store/en-US/p/siege-survival-gloria-victis";
    private const string _GOG_BUY_LINK = "https://www.gog.com/game/siege_survival_gloria_victis";
    private const string _GLORIA_VICTIS_ON_STEAM_LINK = "https://store.steampowered.com/app/327070";

    public void OnEnable()
    {
        StaticTagFinder.AudioController.PlayMusic(StaticTagFinder.GlobalSoundList.WinGamePreviewBuildClip, true, false, null, false);
        StaticTagFinder.CameraSystem.WeatherAudioSource.Stop();
        StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_SEQUENCE_COMPLETED_ONBOARDING);
    }

    public void BuyOnSteamClick()
    {
        OpenURLOnSteamOverlayOrDefaultBrowser(_STEAM_BUY_LINK);
    }

    public void BuyOnEpicGamesClick()
    {
        OpenURLByDefaultBrowser(_EPIC_BUY_LINK);
    }

    public void BuyOnGogClick()
    {
        OpenURLByDefaultBrowser(_GOG_BUY_LINK);
    }

    public void GloriaVictisOnSteamClick()
    {
        OpenURLOnSteamOverlayOrDefaultBrowser(_GLORIA_VICTIS_ON_STEAM_LINK);
    }

    public void BackToMainMenuClick()
    {
        // The scene load is passed in as a callback, so the loading screen decides when the menu
        // scene starts loading.
        StaticTagFinder.LoadingScreen.ShowLoadingScreen(() => SceneManager.LoadScene("MenuStart"));
    }

    /// <summary>
    /// Uses the Steam overlay only when SteamManager reports that it is initialized, and otherwise
    /// falls back to Application.OpenURL.
    /// </summary>
    private void OpenURLOnSteamOverlayOrDefaultBrowser(string url)
    {
        if (SteamManager.Initialized)
        {
            SteamFriends.ActivateGameOverlayToWebPage(url);
        }
        else
        {
            OpenURLByDefaultBrowser(url);
        }
    }

    private void OpenURLByDefaultBrowser(string url)
    {
        Application.OpenURL(url);
    }
}
