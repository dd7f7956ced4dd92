/*
 * Works out two build flags lazily and caches them. IsPtaki comes from the project data holder,
 * and IsSsaki comes from the IsPreview field of Main.xml in the base game resources. GetTooltipTag
 * returns a tooltip tag for these builds, with Ptaki checked first and an empty string when
 * neither applies.
 */
using UnityEngine;

public class PetsManager
{
	private static bool _ptakiChecked;
	private static bool _ssakiChecked;
	private static bool isPtaki_;
	private static bool isSsaki_;

	public static bool IsPtaki { get { return CheckIfIsPtaki(); } }

	public static bool IsSsaki { get { return CheckIfIsSsaki(); } }

	public static bool IsPtakiOrSsaki { get { return IsPtaki || IsSsaki; } }

	public static bool ShouldFinishedAsPtaki { get { return IsPtaki && Castle.Day > 7; } }

	private static bool CheckIfIsPtaki()
	{
		// The lookup runs once, and the cached value is never reset.
		if (!_ptakiChecked)
		{
			isPtaki_ = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.isRandomS50Ptaki;
			_ptakiChecked = true;
		}

		return isPtaki_;
	}

	private static bool CheckIfIsSsaki()
	{
		if (!_ssakiChecked)
		{
			var mainModule = new MainModule();
			// The loaded module replaces the freshly created default one.
			mainModule = SiegeModSaver.LoadDataFromAsset(ModEditorConstants.BaseGamePathInResources + "Main.xml", mainModule);
			isSsaki_ = mainModule.IsPreview;
			_ssakiChecked = true;
		}

		return isSsaki_;
	}

	public static string GetTooltipTag()
	{
		if (IsPtaki)
		{
			return "TooltipUnavailableInDemo";
		}

		if (IsSsaki)
		{
			return "TooltipUnavailableInPreview";
		}

		return string.Empty;
	}

	public static int WoodpeckerId = 55;
}
