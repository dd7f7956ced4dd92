/*
 * Tracks one animal's feed value and derives its feed level from fractions of MaxFeedValue. Once
 * per new day the value drops by DayNutritionDrop, and a drop that leaves the animal hungry asks
 * the building for food. A starving value shows the status icon, and each change of level raises
 * OnHungerLevelChanged, plus a hungry notification on reaching Starving.
 */
using UnityEngine;

public class AnimalFoodSystem : AiSystemBase
{
    public event System.Action<AnimalFeedLevel> OnHungerLevelChanged;

    public int FeedValue { get; private set; }
	public AnimalFeedLevel FeedLevel { get { return ConvertHungerToAnimalFeedLevel(FeedValue); } }
    public int MaxFeedValue { get; private set; }

	public int RequestFoodTreshold { get; private set; }
	public bool IsHungry { get { return FeedValue <= RequestFoodTreshold; } }

	int _dropValue;

	//private
	AnimalAgentManager animalManager_;
	protected AnimalAgentManager _animalManager
	{
		get
		{
			return animalManager_ ?? (animalManager_ = _manager as AnimalAgentManager);
		}
	}

	private float _feedHungryLevel = 61;
	private float _feedVeryHungryLevel = 41;
	private float _feedStarvingLevel = 21;

	public void SetFeedValue(int value)
	{
		FeedValue = value;
	}

	/// <summary>
	/// On a loaded game, FeedValue keeps the value set through SetFeedValue. With max 100 the
	/// thresholds are: request food at 80 or less, Full from 61, Hungry from 41, VeryHungry from
	/// 21, and Starving above 0.
	/// </summary>
	protected override void Setup()
	{
		if (!StaticTagFinder.SaveGameSystem.IsItLoadedGame)
		{
			FeedValue = _animalManager.AnimalData.StartingFeedLevel;
		}
		
		_dropValue = _animalManager.AnimalData.DayNutritionDrop;
		MaxFeedValue = _animalManager.AnimalData.MaxFeedLevel;
		RequestFoodTreshold = (int) (MaxFeedValue*0.8f);

		_feedHungryLevel = (int) (MaxFeedValue * 0.61f);
		_feedVeryHungryLevel = (int) (MaxFeedValue * 0.41f);
		_feedStarvingLevel = (int) (MaxFeedValue * 0.21f);

		// The daily drop is skipped only for Id 2 when PetsManager.IsPtaki is set.
		if(!PetsManager.IsPtaki || _animalManager.AnimalData.Id != 2)
		StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, DecreaseFeedValueByHour);

		// A zero change refreshes the status icon and the task list without changing the level.
		ChangeFeedValue(0);
	}

	void DecreaseFeedValueByHour()
	{
		ChangeFeedValue(-_dropValue);
	}

	public void Feed(int quantity)
	{
		ChangeFeedValue(quantity);
	}

	void ChangeFeedValue(int value)
	{
		if (!_manager.AiHealthSystem.IsAlive)
		{
			Debug.LogWarningFormat("[Animal] Can't change feed value {0}. Animal is dead.", value);
			return;
		}

		AnimalFeedLevel prevLevel = FeedLevel;
		FeedValue += value;
		AnimalFeedLevel newFeedLevel = FeedLevel;
        // Only decreases request food, so feeding never triggers a new request.
        if (value < 0 && IsHungry)
        {
			_animalManager.Building.RequestFood(_manager.Id);
		}

		if (FeedValue <= _feedStarvingLevel)
		{
			_animalManager.AnimalStatusSystem.ShowStatus();
		}
		else
		{
			_animalManager.AnimalStatusSystem.HideStatus();
		}
		
		UpdateTaskSystem();

		if (newFeedLevel != prevLevel)
		{
            if (OnHungerLevelChanged != null)
			    OnHungerLevelChanged(newFeedLevel);

			if (newFeedLevel == AnimalFeedLevel.Starving)
			{
				if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
					StaticTagFinder.UiNotificationsManager.TryAddNotificationOnStartNewDay(
						NotificationType.AnimalsHungry, _animalManager.Building.transform);
				else
					StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.AnimalsHungry,
						_animalManager.Building.transform);
			}
		}
	}

	void UpdateTaskSystem()
	{
		if (StaticTagFinder.TodoManager != null)
			StaticTagFinder.TodoManager.OnAnimalFeedLevelChanged(_animalManager);
	}

	/// <summary>
	/// Example with max 100: a value of 30 is VeryHungry, and 0 or less is Dead.
	/// </summary>
	AnimalFeedLevel ConvertHungerToAnimalFeedLevel(int feedValue)
	{
		if (feedValue >= _feedHungryLevel)
			return AnimalFeedLevel.Full;
		if (feedValue >= _feedVeryHungryLevel)
			return AnimalFeedLevel.Hungry;
		if (feedValue >= _feedStarvingLevel)
			return AnimalFeedLevel.VeryHungry;
		if (feedValue > 0)
			return AnimalFeedLevel.Starving;
		return AnimalFeedLevel.Dead;
	}

	/// <summary>
	/// Removes the decrease from both the hourly and the new-day action lists.
	/// </summary>
	protected override void Dead()
	{
		StaticTagFinder.CoreLoop.UnregisterHourAction(DecreaseFeedValueByHour);
		StaticTagFinder.CoreLoop.UnregisterNewDayAction(DecreaseFeedValueByHour);
	}
}
