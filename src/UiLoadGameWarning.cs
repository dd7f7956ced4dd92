/*
 * Registers a check that runs after loading finishes. For a loaded save whose LastGameVersion is 3
 * or lower, it opens the decision window with the "GuiSaveIncompatible" text and an empty action,
 * unless task 5 is completed and the node keyed by the field value is activated.
 */
#region

using UnityEngine;
using UnityEngine.Events;

#endregion

public class UiLoadGameWarning : MonoBehaviour
{
	private int _onboardingBertramTextEventHax = 1003;

	private void Awake()
	{
		StaticTagFinder.LoadingManager.AddPostLoadingAction(PostLoadingAction);
	}

	private void PostLoadingAction()
	{
		if (StaticTagFinder.SaveGameSystem.IsItLoadedGame)
		{
			var wrongSave = false;
			if (StaticTagFinder.GameManager.ConsistentData.LastGameVersion <= 3)
			{
				if (!StaticTagFinder.TodoManager.CompletedTasks.Contains(5) || !StaticTagFinder.TodoManager.ActivatedNodes.ContainsKey(_onboardingBertramTextEventHax))
				{
					wrongSave = true;
				}
			}

			if (wrongSave)
			{
				var window = StaticTagFinder.WindowsManager.UiWindowGameDecision;
				window.Init(new UnityAction(delegate { }), string.Format(LanguageManager.Translate("GuiSaveIncompatible")),
					null, null, true, true, false);
			}
		}
	}
}
