/*
 * On start of this persistent object, records system information for analytics and then loads the
 * game settings configs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuOptions : DontDestroyOnLoadStaticTagFinderObject
{
	protected override DontDestroyOnLoadStaticTagFinderObjectType _myType =>
		DontDestroyOnLoadStaticTagFinderObjectType.MenuOptions;

	private void Start()
	{
		AnalyticsManager.AddSystemInfoAnalytics();
		LoadSettings();
	}

	void LoadSettings()
	{
		GameSettingsManager.LoadConfigs();
	}
}
