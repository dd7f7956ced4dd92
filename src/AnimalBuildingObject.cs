/*
 * Runs a building that houses spawned animals: it spawns them, keeps a shared food pool
 * (CurrentFeedAmount) that characters fill by depositing acceptable food, hands that pool out to
 * animals that ask for it, and gathers their products into a pile created on demand. Setup runs
 * InitData first, then SpawnStartAnimals for a new game or RestoreValues for a loaded one, and
 * both end in the one-time OnStart. StartInteraction opens the feeding window or collects
 * products, and AddFood and KillAnimal start timed work that completes in FinishOneTick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimalBuildingObject : InteractiveObjectBase
{
    /// <summary>
    /// Next animal id; it starts at 0 and rises by one per successful spawn, so ids follow spawn
    /// order, which TryToRestoreFeedAndProductionValues relies on.
    /// </summary>
    ushort _animalIdsGenerator;

    public Dictionary<ushort, AnimalAgentManager> SpawnedAnimals =
        new Dictionary<ushort, AnimalAgentManager>();

    [SerializeField] private AnimalBuildingData _animalBuildingData;

    public Inventory Inventory;

    public Inventory ProductionInventory;
    
    /// <summary>
    /// Ids of animals waiting for food; while this list is non-empty, FeedIfAnyAnimalIsHungry is
    /// registered as a minute action.
    /// </summary>
    List<ushort> _animalsRequestedForFood = new List<ushort>();

    private PileObject _productionPile;

    /// <summary>
    /// Set by KillAnimal and consumed in FinishOneTick; while it is set, StartInteraction only
    /// marks the object as busy.
    /// </summary>
    AiAgentManager _animalToBeKilled;
    Vector3 SpawnOffset;

    /// <summary>
    /// Maps each food item id the housed animal eats to its nutritional value per unit; it is
    /// filled once in OnStart.
    /// </summary>
    public Dictionary<int, int> AcceptableFoodIds = new Dictionary<int, int>();

    Inventory _invBlocked;

    bool _isAnimalsCountHasBeenRestored;
    /// <summary>
    /// Per-animal values read from a save, indexed in spawn order; they are applied only if both
    /// arrays were saved.
    /// </summary>
    int[] _feedValues;
    int[] _timeSinceLastProduction;
    
    /// <summary>
    /// Cached display names keyed by Unity instance ID, so each animal keeps the name it was first
    /// given.
    /// </summary>
    Dictionary<int, string> _animalToName = new Dictionary<int, string>();

    public override BuildingComponentDataBase ComponentData
    {
	    get { return _animalBuildingData; }
    }

    public AnimalBuildingData AnimalBuildingData
    { get {
	    return _animalBuildingData;
    }}

    public PileObject ProductionPile
    {
	    get { return _productionPile; }
    }

    public bool InitializedOnScene { get; private set; }

    public int CurrentFeedAmount { get; private set; }

    /// <summary>
    /// Total nutrition of the food in Inventory: 3 units worth 5 and 2 units worth 10 give 35, and
    /// empty slots and items missing from AcceptableFoodIds add nothing.
    /// </summary>
    public int InventoryFeedAmount
    {
	    get
	    {
		    int result = 0;
		    for (int i = 0; i < Inventory.Items.Count; i++)
		    {
			    int value;
			    if (Inventory.Items[i] != null &&
			        AcceptableFoodIds.TryGetValue(Inventory.Items[i].Id, out value))
				    result += value*Inventory.Items[i].Amount;
		    }
		    return result;
	    }
    }

    bool _onStartInitialized;
    
    /// <summary>
    /// One-time initialization shared by the new-game and load paths. Animals must be spawned
    /// before saved feed and production values are applied, since that step indexes SpawnedAnimals.
    /// </summary>
    void OnStart()
    {
	    if (!_onStartInitialized)
	    {
		    for (int i = 0; i < _animalBuildingData.AnimalsCount; i++)
		    {
			    SpawnAnimal(_animalBuildingData.AnimalToBeSpawned, Building);
		    }

		    TryToRestoreFeedAndProductionValues();
		    for (int i = 0; i < _animalBuildingData.AnimalToBeSpawned.Food.Count; i++)
		    {
			    AcceptableFoodIds.Add(_animalBuildingData.AnimalToBeSpawned.Food[i].Id,
				    _animalBuildingData.AnimalToBeSpawned.Food[i].NutritionalValue);
		    }

		    // Registers with the visibility manager now if characters are ready, otherwise waits
		    // for the characters-initialized event.
		    if (StaticTagFinder.CharactersManager.IsInitialized) RegisterToVisibilityManager();
		    else StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;

		    _uiInteractionPanel.GetFrontButton().TooltipComponent.OnTooltipPreshow += OnInteractionButtonTooltipPreshow;

		    InitializedOnScene = true;
		    ManageIcon();
		    _onStartInitialized = true;
	    }
    }

    /// <summary>
    /// New-game entry point: outside mods it lowers AnimalsCount for building ids 2 and 3, then
    /// spawns through OnStart. In New Game Plus the amount comes from the Animals starting setting
    /// (for id 3, AVG takes 2 and LOW takes 3, both if both flags are set); otherwise fixed amounts
    /// are used.
    /// </summary>
    public void SpawnStartAnimals()
    {
	    if (!LoadingManager.IsMod)
	    {
		    if (StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.IsItNewGamePlus)
		    {
			    StartingGameSettingsScale scale =
				    StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(
					    StartingGameSettingsSettingType.Animals);
			    if (AnimalBuildingData.Id == 2)
			    {
				    if ((scale & StartingGameSettingsScale.AVG) != 0) AnimalBuildingData.AnimalsCount -= 1;
				    if ((scale & StartingGameSettingsScale.LOW) != 0) AnimalBuildingData.AnimalsCount -= 2;
			    }

			    if (AnimalBuildingData.Id == 3)
			    {
				    if ((scale & StartingGameSettingsScale.AVG) != 0) AnimalBuildingData.AnimalsCount -= 2;
				    if ((scale & StartingGameSettingsScale.LOW) != 0) AnimalBuildingData.AnimalsCount -= 3;
			    }
		    }
		    else
		    {
			    if (AnimalBuildingData.Id == 2) AnimalBuildingData.AnimalsCount -= 1;
			    if (AnimalBuildingData.Id == 3) AnimalBuildingData.AnimalsCount -= 2;
		    }
	    }   
			    
	    OnStart();	    
    }

    /// <summary>
    /// Chooses the front button tooltip just before it shows: the building name while any animal
    /// lives, otherwise the translated no-animals text with '#' replaced by the translated building
    /// name.
    /// </summary>
    void OnInteractionButtonTooltipPreshow()
    {
	    if (PetsManager.IsPtaki)
	    {
		    if (AnimalBuildingData.Id == 2)
			    _uiInteractionPanel.GetFrontButton().TooltipComponent.TooltipTranslationTag =
				    PetsManager.GetTooltipTag();
		    else
			    _uiInteractionPanel.GetFrontButton().TooltipComponent.TooltipTranslationTag = SpawnedAnimals.Count > 0
				    ? Building.BuildingName
				    : LanguageManager.Translate("TooltipNoAnimalsInBuilding")
					    .Replace("#",
						    LanguageManager.Translate(Building.BuildingName));
	    }
	    else
	    {
		    _uiInteractionPanel.GetFrontButton().TooltipComponent.TooltipTranslationTag = SpawnedAnimals.Count > 0
			    ? Building.BuildingName
			    : LanguageManager.Translate("TooltipNoAnimalsInBuilding")
				    .Replace("#",
					    LanguageManager.Translate(Building.BuildingName));			
	    }
    }

    /// <summary>
    /// Must run before the other methods: it binds the building's work points and transform, and
    /// creates a four-slot Inventory if none is assigned. A missing SpawnPoint is only logged and
    /// leaves SpawnOffset at zero.
    /// </summary>
    public void InitData(AnimalBuildingData data, Building building)
    {
        _animalBuildingData = data;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
		WorkPoints = building.BuildingModel.WorkPoints;
        _transform = building.BuildingModel.GetSimpleWorkpoint;
        Building = building;
        
        if (Building.BuildingModel.SpawnPoint != null)
        {
            SpawnOffset = Building.BuildingModel.SpawnPoint.localPosition;
        }
        else
        {
        	Debug.LogErrorFormat("SpawnPoint is not assigned to {0}", Building.BuildingModel.name);
        }
        
        _workType = WorkType.Feeding;

        if (Inventory == null)
        {
        	Inventory = gameObject.AddComponent<Inventory>();
        	Inventory.Slots = 4;   
        }

        Inventory.ItemPlace = ItemContainer.AnimalRoom;
    }

    /// <summary>
    /// The first call for an animal fixes its name: number picks an entry from AnimalNames, and a
    /// number past the end falls back to the species NameTag. Later calls return the cached name
    /// whatever number is passed.
    /// </summary>
    public string GetNameForAnimal(int number, AnimalAgentManager manager)
    {
	    if (_animalToName.ContainsKey(manager.GetInstanceID()))
	    {
		    return _animalToName[manager.GetInstanceID()];
	    }
	    
	    string name = string.Empty;
	    if (number < _animalBuildingData.AnimalNames.Count)
		    name = LanguageManager.Translate(_animalBuildingData.AnimalNames[number]);
	    else
		    name = LanguageManager.Translate(_animalBuildingData.AnimalToBeSpawned.NameTag);
	    _animalToName.Add(manager.GetInstanceID(),name);
	    
	    return name;
    }

    /// <summary>
    /// Load entry point. AnimalsCount is overwritten from the save before OnStart, so the number
    /// spawned matches the save, and a saved production pile is rebuilt at the building position.
    /// </summary>
    public void RestoreValues(AnimalBuildingObjectSaveGameRow row)
    {
        Inventory.SetInventory(row.Inventory);
        if (row.ProductionPile != null)
        {
        	PileBaseData pileData = new PileBaseData
        	{
        		ShowModelAtStart = false,
        		ModelId = 9,
        		Position = transform.position.ToSiegeVector3(),
        		AlreadyLooted = false,
        		ShowButtonAtStart = false,
        		Items = new List<RandomValue>(),
        		LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
			};
        	_productionPile = StaticTagFinder.IODatabase.InstantiatePile(pileData, null, false,
        		PileType.Default);
			_productionPile.RestoreValues(row.ProductionPile);
			ProductionInventory = _productionPile.Inventory;
			ProductionInventory.ItemPlace = ItemContainer.AnimalRoom;
	        // Removing the handler before adding it keeps it from being attached twice.
	        ProductionInventory.OnInventoryStateChanged -= OnProductionInventoryChanged;
	        ProductionInventory.OnInventoryStateChanged += OnProductionInventoryChanged;
        }

        CurrentFeedAmount = row.CurrentFeedAmount;
        AnimalBuildingData.AnimalsCount = row.AnimalCount;
        _isAnimalsCountHasBeenRestored = true;
        if (row.FeedValues != null)
        {
	        _feedValues = new int[row.FeedValues.Length];
	        row.FeedValues.CopyTo(_feedValues, 0);
        }

        if (row.TimeSinceLastProductions != null)
        {
	        _timeSinceLastProduction = new int[row.TimeSinceLastProductions.Length];
	        row.TimeSinceLastProductions.CopyTo(_timeSinceLastProduction, 0);
        }
        OnStart();
    }

    /// <summary>
    /// Applies saved values by position: key i of SpawnedAnimals is the i-th spawned animal because
    /// ids start at 0 and rise in spawn order. The arrays need at least SpawnedAnimals.Count
    /// entries.
    /// </summary>
    void TryToRestoreFeedAndProductionValues()
    {
	    if (_feedValues == null || _timeSinceLastProduction == null) return;
	    for (ushort i = 0; i < SpawnedAnimals.Count; i++)
	    {
		    SpawnedAnimals[i].AnimalFoodSystem.SetFeedValue(_feedValues[i]);
		    SpawnedAnimals[i].AnimalProductionSystem.SetTimeSinceLastProduction(_timeSinceLastProduction[i]);
	    }
    }

    /// <summary>
    /// When CanInteract fails, this refuses and clears the character's target. With nothing
    /// produced, it opens the feeding window and makes the backpack (scavenge) or common inventory
    /// (castle) block non-food items; with products waiting, it passes the character to the pile to
    /// collect them.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
	    if (!CanInteract())
	    {
		    characterAction.TargetInteractive = null;
		    return false;
	    }

	    _interacting = true;
	    if (_animalToBeKilled == null)
	    {
		    _characterAction = characterAction;
		    if (ProductionInventory == null || ProductionInventory.Items.Count == 0)
		    {
			    if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
				    characterAction.Equipment.Backpack.SlotCondition += ShouldBeBlocked;
			    else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
				    StaticTagFinder.CommonInventory.Inventory.SlotCondition += ShouldBeBlocked;
			    
			    characterAction.Equipment.Backpack.Refresh();
			    _invBlocked = characterAction.Equipment.Backpack;
			    StaticTagFinder.UiAnimalBuilding.OpenWindow(characterAction.Character);
			    StaticTagFinder.UiAnimalBuilding.Setup(this, _uiInteractionPanel);

			    Inventory.ActiveInventory = true;
			    Inventory.Refresh();
			    StaticTagFinder.CommonInventory.Inventory.Refresh();
		    }
		    else
		    {
			    _characterAction.BreakWork();
			    _productionPile.StartInstantInteraction(characterAction);
		    }
	    }

	    return true;
    }

    /// <summary>
    /// Creates the hidden pile that holds products, on the first AddProducts.
    /// </summary>
    void CreatePile()
    {
    	PileBaseData pileData = new PileBaseData
    	{
    		ShowModelAtStart = false,
    		ModelId = 9,
    		Position = transform.position.ToSiegeVector3(),
    		AlreadyLooted = false,
    		ShowButtonAtStart = false,
    		Items = new List<RandomValue>(),
    		LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
		};
    	_productionPile = StaticTagFinder.IODatabase.InstantiatePile(pileData, null, false,
    		PileType.Default);
		ProductionInventory = _productionPile.Inventory;
		ProductionInventory.ItemPlace = ItemContainer.AnimalRoom;
        ProductionInventory.OnInventoryStateChanged += OnProductionInventoryChanged;
    }

    /// <summary>
    /// A forced hide leaves deposited food in Inventory so the feeding work can consume it, while a
    /// normal close returns it. Either way, it removes the slot condition added in
    /// StartInteraction.
    /// </summary>
    public void PanelHidden(bool force)
    {
        if (!force) ReturnItems();

        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            _characterAction.Equipment.Backpack.SlotCondition -= ShouldBeBlocked;
        else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
            StaticTagFinder.CommonInventory.Inventory.SlotCondition -= ShouldBeBlocked;

        _invBlocked = null;
        Inventory.ActiveInventory = false;
    }

    void ReturnItems()
    {
	    Inventory inv = Inventory.GetCommonInventoryMatchingGameMode;
	    StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(Inventory, inv);
    }

    /// <summary>
    /// One-shot minute action: it unregisters itself before feeding, so RequestFood can register it
    /// again for the next batch.
    /// </summary>
    void FeedIfAnyAnimalIsHungry()
    {
	    StaticTagFinder.CoreLoop.UnregisterMinuteAction(FeedIfAnyAnimalIsHungry);
	    FinalizeFeedAnimals();
    }

    void FinalizeFeedAnimals()
    {
	    if (_animalsRequestedForFood.Count > 0)
	    {
		    FeedAnimals();
		    _animalsRequestedForFood.Clear();
	    }
    }

    /// <summary>
    /// Places the animal at a random point within 2 units of the work point, snapped to the nearest
    /// navmesh point. If the prefab is missing, the animal is skipped and no id is used up.
    /// </summary>
    void SpawnAnimal(AnimalBaseData aminalDataRef, Building data)
    {
        AnimalBaseData animalData = new AnimalBaseData(aminalDataRef);
        Vector3 randomPoint = UnityEngine.Random.insideUnitSphere * 2;
        randomPoint += WorkPoint.transform.position;
        
        NavmeshController.GetClosestPoint(randomPoint, Vector3.zero, out randomPoint);

        GameObject resourceAgent = Resources.Load<GameObject>(animalData.ModelName);
        if (resourceAgent != null)
        {
            AnimalAgentManager prefabAgent = resourceAgent.GetComponent<AnimalAgentManager>();
            AnimalAgentManager agentManager =
                Instantiate(prefabAgent, randomPoint, Quaternion.identity);
            agentManager.Setup(animalData, _animalIdsGenerator++, this);
            SpawnedAnimals.Add(agentManager.Id, agentManager);
        }
        else
        {
        	Debug.LogErrorFormat("Wrong animal model name! {0}", animalData.ModelName);
		}
    }

	/// <summary>
	/// Registers the minute action only on the first request of a batch, so at most one
	/// registration is pending.
	/// </summary>
	public void RequestFood(ushort id)
	{
		if (_animalsRequestedForFood.Count == 0)
		{
			StaticTagFinder.CoreLoop.RegisterMinuteAction(FeedIfAnyAnimalIsHungry);
		}				
		_animalsRequestedForFood.Add(id);
	}

	/// <summary>
	/// The nutrition total is stored on the character action and read back in FinishOneTick when
	/// the feeding work completes.
	/// </summary>
	public void AddFood()
	{
		int quantitiy = InventoryFeedAmount;
		float workTime = InteractiveConstants.FeedTime;

		_characterAction.CustomActionValue = quantitiy;
		StaticTagFinder.UiAnimalBuilding.ForceHidePanel();
		_workType = WorkType.Feeding;
		_characterAction.StartWork(new Work(_workType, Progress, workTime, 1, CharacterInterruptableActivityType.Gathering), CharacterStateType.Interruptable);
	}

	/// <summary>
	/// Only the character that started the work applies its result, and a pending kill takes
	/// precedence over feeding.
	/// </summary>
	public override void FinishOneTick(CharacterAction characterAction)
	{
		if (_characterAction == characterAction)
		{
			if (_animalToBeKilled != null)
			{
				_animalToBeKilled.AiHealthSystem.Kill();
				_animalToBeKilled = null;
			}
			else
			{
				AfterFeedingComplete((int) _characterAction.CustomActionValue);
			}
		}

		if (_characterAction != null) _characterAction.BreakWork();
	}

	/// <summary>
	/// Ends or cancels the work: leftover food goes back to the common inventory and any pending
	/// kill is dropped.
	/// </summary>
	public override void BreakWork(CharacterAction characterAction)
	{
		base.BreakWork(characterAction);
		ReturnItems();
		StaticTagFinder.UiAnimalBuilding.RefreshWindow();

		_characterAction = null;
		_animalToBeKilled = null;
		_interacting = false;
	}

	/// <summary>
	/// Adds the deposited nutrition to the pool, capped at NutritionalValueCap, and removes only
	/// the food that fit. Example: with cap 100, pool 70 and a deposit of 50, free space is 30 and
	/// the pool becomes 100 with overflow 20. Items are then removed until their value reaches 30
	/// (three units worth 10), and ReturnItems sends the rest back.
	/// </summary>
	void AfterFeedingComplete (int totalNutritionalValue)
	{
		//reducing items
		bool wasMinionFeeded = CurrentFeedAmount == 0;
		int axtuallyTotalNutritionalValue = totalNutritionalValue;
		int freeSpaceFeed = (_animalBuildingData.NutritionalValueCap - CurrentFeedAmount);
		CurrentFeedAmount += totalNutritionalValue;
		if (CurrentFeedAmount > _animalBuildingData.NutritionalValueCap)
		{
			CurrentFeedAmount = _animalBuildingData.NutritionalValueCap;
		}

		// From here on this value is the overflow; zero or less means the whole deposit fit.
		totalNutritionalValue -= freeSpaceFeed;
		if (wasMinionFeeded)
		{
			foreach (KeyValuePair<ushort, AnimalAgentManager> keyValuePair in SpawnedAnimals)
			{
				if (keyValuePair.Value.AnimalFoodSystem.IsHungry)
					_animalsRequestedForFood.Add(keyValuePair.Key);
			}

			FinalizeFeedAnimals();
		}

		if (totalNutritionalValue > 0)
		{
			// Equals the free space, which is the nutrition still to remove from Inventory.
			int alreadyNutritional = axtuallyTotalNutritionalValue - totalNutritionalValue;
			for(int i = 0; i < Inventory.Items.Count; i++)
			{
				if (Inventory.Items[i] == null) continue;
				// Assumes every item in Inventory is acceptable food, since the indexer throws for
				// any other id.
				int nutritionVal = AcceptableFoodIds[Inventory.Items[i].Id];
				bool skipToNextItem = false;
				while (Inventory.Items[i].Amount > 0)
				{
					if (alreadyNutritional <= 0)
					{
						break;
					}
					else
					{
						alreadyNutritional -= nutritionVal;
					}
					int before = Inventory.Items.Count;
					Inventory.RemoveOneItem(Inventory.Items[i]);
					// A changed item count means the stack was removed along with its last unit,
					// so the index steps back to the item that moved into this slot.
					if (Inventory.Items.Count != before)
					{
						i--;
						skipToNextItem = true;
						break;
					}
				}
				if (skipToNextItem)
				{
					continue;
				}

				if (Inventory.Items[i].Amount <= 0)
				{
					Inventory.RemoveItemStack(Inventory.Items[i]);
					i--;
				}
				
				if (alreadyNutritional <= 0)
				{
					break;
				}
			}
        }
		else
		{
			// The decrement and increment cancel out, so i stays 0 and each pass removes the first
			// stack while Items is not empty.
			for (int i = 0; i < Inventory.Items.Count; i--, i++)
			{
				Inventory.RemoveItemStack(Inventory.Items[i]);
			}
		}
		
		ReturnItems();
		
		TryAddAchievement();
	}

	/// <summary>
	/// Hands out the pool one unit at a time, round robin, to each requesting animal below its
	/// MaxFeedValue, until the pool is empty or nobody can take more. Example: with a pool of 5,
	/// animal A at 78 and B at 79, both with max 80, A gets 2, B gets 1, and 2 stay in the pool.
	/// </summary>
	private void FeedAnimals()
	{
		int[] feedForAnimals = new int[_animalsRequestedForFood.Count];
		bool canFeedAnyoneMore = true;
		while (CurrentFeedAmount > 0 && canFeedAnyoneMore)
		{
			canFeedAnyoneMore = false;
			for (int i = 0; i < _animalsRequestedForFood.Count; i++)
			{
				if(SpawnedAnimals[_animalsRequestedForFood[i]].AnimalFoodSystem.FeedValue
				   + feedForAnimals[i] < SpawnedAnimals[_animalsRequestedForFood[i]].AnimalFoodSystem.MaxFeedValue)
				{
					feedForAnimals[i]++;
					CurrentFeedAmount--;
					canFeedAnyoneMore = true;
					if (CurrentFeedAmount == 0) break;
				}
			}
		}
		for (int i = 0; i < _animalsRequestedForFood.Count; i++)
		{
			if (feedForAnimals[i] > 0)
			{
				SpawnedAnimals[_animalsRequestedForFood[i]].AnimalFoodSystem.Feed(feedForAnimals[i]);	
			}
		}
		
		TryAddAchievement();
	}

	/// <summary>
	/// Grants the achievement only if the building has animals and every one has AnimalData.Id 3
	/// and a FeedLevel whose enum value is not above zero.
	/// </summary>
	private void TryAddAchievement()
	{
		//Chicken achievement
		Debug.Log("Try add chicken achievement");
		bool achievmentAdd = true;
		if (SpawnedAnimals.Count > 0)
		{
			foreach (KeyValuePair<ushort, AnimalAgentManager> keyValuePair in SpawnedAnimals)
			{
				AnimalAgentManager animalAgentManager = keyValuePair.Value;
				if(animalAgentManager.AnimalData.Id != 3 || animalAgentManager.AnimalFoodSystem.FeedLevel > 0)
				{
					achievmentAdd = false;
				}
			}
		}
		else
		{
			achievmentAdd = false;
		}

		if (achievmentAdd)
		{
			StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_FEED_CHICKENS);
		}
	}

	/// <summary>
	/// Adds each product to the production inventory, creating the pile first if there is none.
	/// </summary>
	public void AddProducts(Item[] products)
	{
		//there has been no pile generated, create
		if (_productionPile == null)
		{
			CreatePile();
		}

		for (int i = 0; i < products.Length; i++)
		{
			ProductionInventory.AddItem(products[i].Id, products[i].Amount);
		}
		
		ManageIcon();
    }

	void OnProductionInventoryChanged (Inventory inv)
	{
		ManageIcon();
	}

	/// <summary>
	/// With no animals and no products, the button is disabled. While products are waiting, the
	/// collect interaction shows; once the production inventory is empty, the pile reference is
	/// dropped so the next AddProducts creates a new pile. Otherwise the button keeps its current
	/// interactable state.
	/// </summary>
	void ManageIcon ()
	{
		bool buttonState = _uiInteractionPanel.GetFrontButton().Button.interactable;
		if (SpawnedAnimals.Count == 0 && (ProductionInventory == null || ProductionInventory.Items.Count == 0))
		{
			_uiInteractionPanel.StopCollectInteraction();
			buttonState = false;
		}
		else
		{
			if (ProductionInventory != null && ProductionInventory.Items.Count > 0)
			{
				_uiInteractionPanel.SetCollectInteraction(false);
			}
			else if (ProductionInventory != null)
			{
				_uiInteractionPanel.StopCollectInteraction();
				_productionPile = null;
				ProductionInventory = null;
			}
		}

		_uiInteractionPanel.GetFrontButton().SetButtonInteractable(buttonState);
		SetInteractionVisibilityState(_isVisible);
		
		_uiInteractionPanel.RefreshSprites();
	}

	/// <summary>
	/// True when the object is not busy and not hidden, and either an animal lives, AnimalsCount is
	/// 0, or products are waiting; &amp;&amp; binds tighter than ||.
	/// </summary>
	bool CanInteract ()
	{
	return !_interacting && !_isButtonHiddenByNode && (SpawnedAnimals.Count > 0 ||
		                                                 (_animalBuildingData.AnimalsCount == 0 ||
		                                                  ProductionInventory != null &&
		                                                  ProductionInventory.Items.Count > 0));
	}

	/// <summary>
	/// Runs the change handler only when the state actually changes.
	/// </summary>
	public override void SetInteractionVisibilityState(bool state)
	{
		if (state != _isVisible)
		{
			_isVisible = state;
			MadeOnInteractionVisibilityStateChange();
		}
	}

    /// <summary>
    /// The animal is killed in FinishOneTick after KillTime of work, and breaking the work clears
    /// the target first.
    /// </summary>
    public void KillAnimal(AiAgentManager manager)
    {
        _animalToBeKilled = manager;
        StaticTagFinder.UiAnimalBuilding.ForceHidePanel();
        _workType = WorkType.Killing;
        _characterAction.StartWork(new Work(WorkType.Killing, Progress, InteractiveConstants.KillTime, 1, CharacterInterruptableActivityType.Gathering), CharacterStateType.Interruptable);
    }

    public void AnimalDied(AiAgentManager manager)
    {
        SpawnedAnimals.Remove(manager.Id);
        ManageIcon();
    }

	/// <summary>
	/// A non-empty pending list means the minute action is still registered and must be removed.
	/// </summary>
	public void OnDestroy()
	{
		if (SiegeEditorMainController.IsEditor) return;
		if (_animalsRequestedForFood.Count > 0)
		{
			StaticTagFinder.CoreLoop.UnregisterMinuteAction(FeedIfAnyAnimalIsHungry);
		}
		
		if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
			StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
	}

	/// <summary>
	/// Slot condition: returning true blocks items that are not acceptable food.
	/// </summary>
	bool ShouldBeBlocked(Item item)
	{
		return !AcceptableFoodIds.ContainsKey(item.Id);
	}
}
