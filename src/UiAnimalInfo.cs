/*
 * Panel row for one animal. Init stores the manager and fills in the name, icon and feed status,
 * and Refresh rebuilds the status text. The kill button asks for confirmation before killing the
 * animal through its building.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiAnimalInfo : MonoBehaviour
{
	[SerializeField]
	private Image _animalImage;
	
	[SerializeField]
	private TextMeshProUGUI _animalStatusText;
	
	[SerializeField]
	private TextMeshProUGUI _animalNameText;
	
	[SerializeField]
	private RectTransform _rTransform;
	
	private ushort _animalID;
	private AnimalAgentManager _manager;
	
	public RectTransform RectTransform => _rTransform;

	private const string TAG_PREFIX = "AnimalStatus";

	/// <summary>
	/// Must run before Refresh or KillButtonClick, which both use _manager.
	/// </summary>
	public void Init(AnimalAgentManager manager, string n)
	{
		_manager = manager;
		_animalNameText.text = n;
		_animalID = _manager.Id;
		_animalImage.sprite =
			StaticTagFinder.IODatabase.GetIconForPath(_manager.AnimalData.Icon);
		Refresh();
	}
	
	public void KillButtonClick()
	{
		UiWindowDecision d = StaticTagFinder.WindowsManager.UiWindowGameDecision;
		d.Init(Kill, "GuiKillDecision");
		d.OpenWindow();
	}

	private void Kill()
	{
		_manager.Building.KillAnimal(_manager);
	}

	public void Refresh()
	{
		// The translation tag is the prefix joined with the feed level's text, so each feed level
		// needs its own tag.
		_animalStatusText.text = LanguageManager.Translate(TAG_PREFIX + _manager.AnimalFoodSystem.FeedLevel);
	}
}
