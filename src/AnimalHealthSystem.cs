/// <summary>
/// Kills the animal when its food system reports the Dead feed level, then posts an animals-dead
/// notification, deferred to the start of a new day in scavenge mode and shown at once otherwise.
/// The subscription is removed when the animal dies.
/// </summary>
public class AnimalHealthSystem : AiHealthSystem
{
    private AnimalAgentManager animalManager_;
    protected AnimalAgentManager _animalManager
    {
        get
        {
	        return animalManager_ ?? (animalManager_ = _manager as AnimalAgentManager);
        }
    }
    
    protected override void Setup()
    {
        _animalManager.AnimalFoodSystem.OnHungerLevelChanged += DieFromStarving;
    }

    void DieFromStarving(AnimalFeedLevel feedLevel)
    {
	    if (feedLevel == AnimalFeedLevel.Dead)
	    {
		    // The building transform is taken before Kill and used as the notification target.
		    UnityEngine.Transform animalTransform = _animalManager.Building.transform;
		    Kill();
		
		    if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
			    StaticTagFinder.UiNotificationsManager.TryAddNotificationOnStartNewDay(
				    NotificationType.AnimalsDead, animalTransform);
		    else
			    StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.AnimalsDead,
				    animalTransform);   
	    }
    }

    protected override void Dead()
    {
        _animalManager.AnimalFoodSystem.OnHungerLevelChanged -= DieFromStarving;
    }
}
