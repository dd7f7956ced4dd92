using UnityEngine;

/// <summary>
/// Ai for animals - extends AiAgentManager
/// </summary>
/// <seealso cref="AiAgentManager" />
public class AnimalAgentManager : AiAgentManager
{
    [SerializeField]
    private AnimalFoodSystem _animalFoodSystem;
    /// <summary>
    /// The animal food system, responsible for dynamicaly naving for food in game
    /// </summary>
    public AnimalFoodSystem AnimalFoodSystem => _animalFoodSystem;

    [SerializeField]
    private AnimalProductionSystem _animalProductionSystem;
    /// <summary>
    /// The animal production system - responsible creating new resources and dropping items in game
    /// </summary>
    public AnimalProductionSystem AnimalProductionSystem => _animalProductionSystem;

    [SerializeField]
    private AnimalStatusSystem _animalStatusSystem;
    /// <summary>
    /// The animal status system - reponsile for showing icon and status about animal feeling
    /// </summary>
    public AnimalStatusSystem AnimalStatusSystem => _animalStatusSystem;

    private AnimalHealthSystem animalHealthSystem_;
    /// <summary>
    /// The animal health system - the health system controling animals hp
    /// </summary>
    public AnimalHealthSystem _animalHealthSystem => animalHealthSystem_ ?? (animalHealthSystem_ = AiHealthSystem as AnimalHealthSystem);

    /// <summary>
    /// Gets the building in which this animal is.
    /// </summary>
    /// <value>
    /// The building.
    /// </value>
    public AnimalBuildingObject Building { get; private set; }
    
    /// <summary>
    /// Gets the animal data used for creating this animal.
    /// </summary>
    /// <value>
    /// The animal data.
    /// </value>
    public AnimalBaseData AnimalData { get; private set; }

    public void Setup(AnimalBaseData data, ushort id, AnimalBuildingObject building)
    {
        // Copies the data, so changes to this animal do not affect the shared definition.
        AnimalData = new AnimalBaseData(data);

        Building = building;

        // Registered before Init, so a death during setup still produces a corpse.
        AddOrInvokeDeadAction(OnDead);
        Corpse.OnPileDestroy += OnCorpseLooted;

        StaticTagFinder.TodoManager.RegisterAnimal(this);

        // Init runs last, so subsystem Setup calls see AnimalData and Building already assigned.
        Init(id);
    }

    private void OnDead()
    {
        PileBaseData data = new PileBaseData
        {
            ShowModelAtStart = true,
            ModelId = 9,
            Position = transform.position.ToSiegeVector3(),
            AlreadyLooted = false,

            ShowButtonAtStart = true,
            EnableAcceleration = false,
            Items = new System.Collections.Generic.List<RandomValue>(),
            LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
        };

        // Enum order is Full, Hungry, VeryHungry, Starving, Dead. A value of Starving or above
        // (Starving or Dead) counts as dying from hunger.
        if (AnimalFoodSystem.FeedLevel >= AnimalFeedLevel.Starving)
        {
            for (int i = 0; i < AnimalData.AnimalDropDataWhenDiedFromHunger.Count; i++)
            {
                // The int overload of Random.Range excludes its maximum, so +1 makes Max
                // inclusive. For example, Min 1 and Max 3 gives 1 to 3.
                int min = Random.Range(AnimalData.AnimalDropDataWhenDiedFromHunger[i].Min, AnimalData.AnimalDropDataWhenDiedFromHunger[i].Max + 1);
                data.Items.Add(new RandomValue(new ItemInfo(AnimalData.AnimalDropDataWhenDiedFromHunger[i].Id, min)));
            }
        }
        else
        {
            for (int i = 0; i < AnimalData.AnimalDropDataWhenKilled.Count; i++)
            {
                int min = Random.Range(AnimalData.AnimalDropDataWhenKilled[i].Min, AnimalData.AnimalDropDataWhenKilled[i].Max + 1);
                data.Items.Add(new RandomValue(new ItemInfo(AnimalData.AnimalDropDataWhenKilled[i].Id, min)));
            }
        }

        // The corpse is created as a separate pile and registered for saving, so it outlives this
        // object.
        var pile = StaticTagFinder.IODatabase.InstantiateDeadAnimalPile(data, Corpse.name);
        pile.Data.PrefabName = Corpse.name;
        pile.gameObject.SetActive(true);
        StaticTagFinder.IODatabase.RegisterPileToSaveSystem(pile);

        Building.AnimalDied(this);

        StaticTagFinder.TodoManager.UnregisterAnimal(this);

        Destroy(gameObject);
    }

    private void OnCorpseLooted()
    {
        // Unsubscribes before destroying, so the pile holds no reference to this object.
        Corpse.OnPileDestroy -= OnCorpseLooted;
        Destroy(gameObject);
    }
}
