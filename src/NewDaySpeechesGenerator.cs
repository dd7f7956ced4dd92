/*
 * Queues new-day speech lines into the shared SpeechManager lists. NewDay is registered at low
 * priority with the core loop and also runs once at Start. It adds what-to-do, shortage and hint
 * entries whose situation is not already queued, then moves lines deferred to tomorrow into
 * today's list. The public flags such as GoesOutside, UpgradeWorkshop and UnfeedAnimal serve as
 * conditions for these lines. Start runs the workshop search and creates the outside-gate point
 * before the first NewDay, which uses both.
 */
using UnityEngine;

public class NewDaySpeechesGenerator : MonoBehaviour
{
	public bool OpenedStorageHouse;
	public bool GoesOutside;
	public bool UpgradeBuildingPanel;
	public bool UpgradeWorkshop;
	public bool HaveUpgradeableWorkshop = false;
	public int UnfeedAnimal;
	private Transform _outsideCastle;

	private void Start()
	{
		StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Low, NewDay);
		SearchForAnyUpgradeableWorkshop();
		InitOutsideCastlePoint();
		NewDay();
	}

	private void NewDay()
	{
		if (!HaveUpgradeableWorkshop)
		{
			SearchForAnyUpgradeableWorkshop();
		}

		GenerateWhatToDos();
		GenerateLacksSpeech();
		GenerateHints(Castle.Day);

		var speechesToSay = StaticTagFinder.SpeechManager.GetRefToSpeechesToSay();
		var speechesToSayTommorow = StaticTagFinder.SpeechManager.GetRefToSpeechesToSayTommorow();

		// A deferred entry joins today's list only if no entry with the same situation is already
		// there; skipped duplicates are lost when the deferred list is cleared.
		for (int i = 0; i < speechesToSayTommorow.Count; i++)
		{
			if (!speechesToSay.Exists(x => x.Situation == speechesToSayTommorow[i].Situation))
			{
				speechesToSay.Add(speechesToSayTommorow[i]);
			}
		}
		speechesToSayTommorow.Clear();
	}

	private void SearchForAnyUpgradeableWorkshop()
	{
		var templateObjects = BuildingController.Instance.BuildingsUnderConstruction;
		for (int i = 0; i < templateObjects.Count; i++)
		{
			if (templateObjects[i] != null && templateObjects[i].BuildUp != null)
			{
				HaveUpgradeableWorkshop = true;
				// Adds the current day to the constant, turning a day count into an absolute day;
				// for example, a value of 2 on day 5 becomes 7, which allows the hint from day 8.
				// Once the flag is set, NewDay no longer searches, so this addition is not
				// repeated.
				EventConstants.DaysToUpgradeWorkshop += Castle.Day;
				return;
			}
		}
	}

	private void GenerateWhatToDos()
	{
		// SpeechExist keeps the same situation from being queued twice.
		var SpeechExist = new System.Func<Situation, bool>(StaticTagFinder.SpeechManager.SpeechExist);
		var speechesToSay = StaticTagFinder.SpeechManager.GetRefToSpeechesToSay();

		if (StaticTagFinder.SpecialBuildingManager.GetBuildingCount(SpecialBuilding.Fireplace) == 0
			&& !SpeechExist(Situation.NeedCookingSpot))
		{
			speechesToSay.Add(new SpeechInfo(Situation.NeedCookingSpot, SpeechType.WhatToDo));
		}

		if (StaticTagFinder.SpecialBuildingManager.GetBuildingCount(SpecialBuilding.WaterSource) == 0
			&& !SpeechExist(Situation.NeedWaterSource))
		{
			speechesToSay.Add(new SpeechInfo(Situation.NeedWaterSource, SpeechType.WhatToDo));
		}
		if (UnfeedAnimal > 0 && !SpeechExist(Situation.AnimalStarving))
		{
			speechesToSay.Add(new SpeechInfo(Situation.AnimalStarving, SpeechType.WhatToDo));
		}
	}

	private void GenerateLacksSpeech()
	{
		var SpeechExist = new System.Func<Situation, bool>(StaticTagFinder.SpeechManager.SpeechExist);
		var speechesToSay = StaticTagFinder.SpeechManager.GetRefToSpeechesToSay();

		if (StaticTagFinder.InventoryManager.HaveWood() == false
			&& !SpeechExist(Situation.NoWood))
		{
			speechesToSay.Add(new SpeechInfo(Situation.NoWood, SpeechType.WhatToDo));
		}

		if (StaticTagFinder.InventoryManager.HaveFood() == false
			&& !SpeechExist(Situation.NoFood))
		{
			speechesToSay.Add(new SpeechInfo(Situation.NoFood, SpeechType.WhatToDo));
		}

		if (StaticTagFinder.InventoryManager.HaveProjectiles() == false
			&& !SpeechExist(Situation.NoProjectiles))
		{
			speechesToSay.Add(new SpeechInfo(Situation.NoProjectiles, SpeechType.WhatToDo));
		}

		if (StaticTagFinder.InventoryManager.HaveMedicines() == false
			&& !SpeechExist(Situation.NoMedicines))
		{
			speechesToSay.Add(new SpeechInfo(Situation.NoMedicines, SpeechType.WhatToDo));
		}

		if (StaticTagFinder.InventoryManager.HaveBandages() == false
			&& !SpeechExist(Situation.NoBandages))
		{
			speechesToSay.Add(new SpeechInfo(Situation.NoBandages, SpeechType.WhatToDo));
		}
	}

	private void GenerateHints(int day)
	{
		var SpeechExist = new System.Func<Situation, bool>(StaticTagFinder.SpeechManager.SpeechExist);
		var speechesToSay = StaticTagFinder.SpeechManager.GetRefToSpeechesToSay();

		// The hint to go outside starts on day 4 and points at the marker made in
		// InitOutsideCastlePoint.
		if (!GoesOutside
			&& day > 3
			&& !SpeechExist(Situation.GoOutsideCastle))
		{
			speechesToSay.Add(new SpeechInfo(Situation.GoOutsideCastle, SpeechType.Hint, _outsideCastle));
		}
		// Checks the count and null before indexing, because the first building under construction
		// is the hint's target.
		if (!UpgradeWorkshop
			&& HaveUpgradeableWorkshop
			&& day > EventConstants.DaysToUpgradeWorkshop
			&& !SpeechExist(Situation.UpgradeWorkshop)
			&& BuildingController.Instance.BuildingsUnderConstruction.Count > 0
			&& BuildingController.Instance.BuildingsUnderConstruction[0] != null)
		{
			speechesToSay.Add(new SpeechInfo(Situation.UpgradeWorkshop, SpeechType.Hint, BuildingController.Instance.BuildingsUnderConstruction[0].transform));
		}
	}

	private void InitOutsideCastlePoint()
	{
		// An empty GameObject whose Transform marks the outside-gate position for the hint.
		GameObject outsideCastle = new GameObject();
		outsideCastle.transform.position = LoadingManager.Constants.OutsideGate.ToVector3();

		_outsideCastle = outsideCastle.transform;
	}
}
