/*
 * Runs a timed crafting process inside a building. Ingredients move from the player's current
 * inventory into the object's own Inventory, a character may first do a preparation work, and then
 * progress advances on each game-minute callback until the recipe is applied. Setting IsWorking
 * drives the progress bar and, through OnWorkStartedOrStopped, registers or unregisters that
 * callback. Finished or interrupted contents are collected through a lazily created pile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveCraftingObject : InteractiveObjectBase, IReadyToCollect
{
	public int SlotsInInventory = 200;

	public string ButtonName;

	public SpecialBuilding SpecialBuilding;

	public TemplateObject TemplateObject;

	[HideInInspector]
	public Inventory Inventory;

	[HideInInspector]
	public Transform UIHolder;

	[HideInInspector]
	public int MaxRecipesAtOnce;

	public Action<bool> OnWorkStartedOrStopped;

	public List<RecipeData> Recipes;

	private UiPassiveCraftingProgressBar _uiProgressBar;

	private List<ItemInfo> _itemsToCraft = new List<ItemInfo>();

	private RecipeData _recipeInUse;

	/// <summary>
	/// _timeOfUsage grows toward _tickTime, the recipe's ProductionTime converted from game
	/// minutes; _timeToAddPerMinute is the share added per minute callback.
	/// </summary>
	private float _timeOfUsage;

	private float _timeToAddPerMinute;

	private float _tickTime;

	private bool _isWorking;

	private PassiveCraftingComponentData _componentData;

	private PileObject _pile;

	/// <summary>
	/// While true, StartInteraction sends the character to the pile instead of the crafting window.
	/// </summary>
	private bool _itemsReadyToCollect;

	/// <summary>
	/// Set from choosing a recipe that needs preparation until that preparation ends; it keeps the
	/// button hidden.
	/// </summary>
	private bool _preparingCrafting;

	private WaitForSeconds _waitForRain = new WaitForSeconds(0.2f);

	public bool IsPausedOnBuildingDestroyed;

	public RecipeData RecipeInUse => _recipeInUse;

	public float TimeOfUsage => _timeOfUsage;

	public PileObject Pile => _pile;

	public bool ItemsReadyToCollect => _itemsReadyToCollect;

	public override BuildingComponentDataBase ComponentData => _componentData;

	/// <summary>
	/// The setter shows or hides the progress bar, notifies subscribers (including the
	/// minute-callback registration) and starts or stops the panel's progress animation.
	/// </summary>
	public bool IsWorking
	{
		get
		{
			return _isWorking;
		}
		private set
		{
			_isWorking = value;
			_uiProgressBar.SetActive(_isWorking);
			OnWorkStartedOrStopped?.Invoke(_isWorking);
			if (value)
			{
				if (_uiInteractionPanel != null)
				{
					_uiInteractionPanel.StartProgressAnimation();
				}
			}
			else if (_uiInteractionPanel != null)
			{
				_uiInteractionPanel.StopProgressAnimation();
			}
		}
	}

	/// <summary>
	/// 0 at start, 1 when _timeOfUsage reaches _tickTime; assignments are ignored.
	/// </summary>
	public override float Progress
	{
		get
		{
			return _timeOfUsage / _tickTime;
		}
		set
		{
		}
	}

	private void InitStartValuesAndUI()
	{
		if (UIHolder == null)
		{
			UIHolder = UiManager.Instance.ObjectButtonsHolder.transform;
		}
		// Subscribing before IsWorking is first assigned makes every later start or stop toggle
		// the minute callback; the progress bar must exist before that assignment because the
		// setter uses it.
		OnWorkStartedOrStopped += RegisterToMinuteAction;
		_uiProgressBar = UiManager.Instance.CreateUiPassiveCraftingProgressBar(GetInstanceID(), base.transform, this);
		IsWorking = false;
		SetInventory();
		if (StaticTagFinder.CharactersManager.IsInitialized)
		{
			RegisterToVisibilityManager();
		}
		else
		{
			StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
		}
	}

	public void InitData(PassiveCraftingComponentData passiveCraftingComponentData, Building building)
	{
		InitStartValuesAndUI();
		_buildingData = StaticTagFinder.IODatabase.GetBuildingData(building.BuildingId);
		_componentData = passiveCraftingComponentData;
		SetInventory();
		MaxRecipesAtOnce = passiveCraftingComponentData.MaxRecipesAtOnce;
		Recipes = _componentData.Recipes;
		_transform = building.BuildingModel.GetSimpleWorkpoint;
		WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
		WorkPoints = building.BuildingModel.WorkPoints;
		Building = building;
	}

	private void SetInventory()
	{
		if (Inventory == null)
		{
			Inventory = base.gameObject.AddComponent<Inventory>();
			Inventory.Slots = SlotsInInventory;
		}
	}

	private void OnDestroy()
	{
		if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
		{
			StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
		}
		if (_uiBaseObject != null)
		{
			UnityEngine.Object.Destroy(_uiBaseObject.gameObject);
		}
		if (_uiProgressBar != null)
		{
			UnityEngine.Object.Destroy(_uiProgressBar.gameObject);
		}
		if (OnWorkStartedOrStopped != null)
		{
			StaticTagFinder.CoreLoop.UnregisterMinuteAction(UpdateProgressEveryMinute);
			OnWorkStartedOrStopped -= RegisterToMinuteAction;
		}
	}

	public override void SetInteractionVisibilityState(bool state)
	{
		// The button shows only when requested and the object is not in use, hidden by a node or
		// awaiting preparation.
		if (!_interacting && state && !_isButtonHiddenByNode && !_preparingCrafting)
		{
			state = true;
		}
		else
		{
			state = false;
		}
		if (state != _isVisible)
		{
			_isVisible = state;
			MadeOnInteractionVisibilityStateChange();
		}
		_uiProgressBar.SetActive(IsWorking);
		if (state != _isVisible)
		{
			_isVisible = state;
			MadeOnInteractionVisibilityStateChange();
		}
	}

	/// <summary>
	/// Progress is reset and work stopped first, so when ingredients are missing the run just ends
	/// with the items left in the object's Inventory; otherwise the recipe is applied there and the
	/// collect interaction appears.
	/// </summary>
	private void CraftItem()
	{
		_timeOfUsage = 0f;
		_timeToAddPerMinute = 0f;
		IsWorking = false;
		if (!Inventory.HaveEveryItemFromList(_recipeInUse.Ingredients))
		{
			UnityEngine.Debug.Log("no items for recipe in inventory");
			return;
		}
		_recipeInUse.ApplyRecipeOnInventory(Inventory);
		_itemsReadyToCollect = true;
		_uiInteractionPanel.SetCollectInteraction(itemsRotted: false);
		StaticTagFinder.CommonInventory.SortStackItemsAndCallEvent();
		StaticTagFinder.BuildingController.AddToLogOnCraftingFinished(Building.BuildingId, _recipeInUse.Output);
	}

	private RecipeData GetRecipeWithChangedIngredients(RecipeData recipe)
	{
		RecipeData recipeData = new RecipeData(recipe);
		recipeData.Ingredients = new List<ItemInfo>();
		for (int i = 0; i < recipe.SelectedSingleIngredients.Count; i++)
		{
			recipeData.Ingredients.Add(new ItemInfo(recipe.SelectedSingleIngredients[i]));
		}
		return recipeData;
	}

	/// <summary>
	/// Scales every selected ingredient and output by amount, e.g. 3 wood per craft with amount 2
	/// becomes 6 wood. If the player's inventory lacks any scaled ingredient nothing moves and
	/// crafting does not start; otherwise a recipe with PreparationTime sends the character to
	/// prepare first, else passive crafting starts directly.
	/// </summary>
	public void StartCrafting(CharacterAction charAction, RecipeData itemRecipe, int amount)
	{
		List<ItemInfo> scaledIngredients = new List<ItemInfo>();
		for (int i = 0; i < itemRecipe.SelectedSingleIngredients.Count; i++)
		{
			ItemInfo ingredient = new ItemInfo(itemRecipe.SelectedSingleIngredients[i]);
			ingredient.Amount *= amount;
			scaledIngredients.Add(ingredient);
		}
		List<ItemInfo> scaledOutput = new List<ItemInfo>();
		for (int j = 0; j < itemRecipe.Output.Count; j++)
		{
			ItemInfo outputItem = new ItemInfo(itemRecipe.Output[j]);
			outputItem.Amount *= amount;
			scaledOutput.Add(outputItem);
		}
		_recipeInUse = new RecipeData(itemRecipe);
		_recipeInUse.Ingredients = scaledIngredients;
		_recipeInUse.Output = scaledOutput;
		itemRecipe.ProductionTime = 0f;
		if (itemRecipe.PreparationTime > 0f)
		{
			if (MoveItemsToObjectInventory())
			{
				SendToPrepareItems(charAction);
			}
		}
		else if (MoveItemsToObjectInventory())
		{
			StartPassiveCrafting();
		}
	}

	/// <summary>
	/// Breaking the current work before flagging preparation lets StartInteraction take its
	/// preparing branch.
	/// </summary>
	private void SendToPrepareItems(CharacterAction charAction)
	{
		charAction.BreakWork();
		_preparingCrafting = true;
		StartInteraction(charAction);
	}

	private void StartPassiveCrafting(bool resetTimeOfUsage = true)
	{
		SetInteractionVisibilityState(state: true);
		if (resetTimeOfUsage)
		{
			_timeOfUsage = 0f;
		}
		// Example: ProductionTime 60 gives _timeToAddPerMinute = _tickTime / 60, so 60 minute
		// callbacks bring _timeOfUsage to _tickTime and the next one crafts.
		_tickTime = Castle.GameMinutesToRealTime(_recipeInUse.ProductionTime);
		_timeToAddPerMinute = _tickTime / _recipeInUse.ProductionTime;
		IsWorking = true;
		_uiProgressBar.UpdateBar(Progress);
		StaticTagFinder.BuildingController.AddToLogOnCraftingStarted(Building.BuildingId);
	}

	/// <summary>
	/// Moves ingredients only when the current mode's inventory holds all of them; otherwise
	/// neither inventory changes.
	/// </summary>
	private bool MoveItemsToObjectInventory()
	{
		Inventory properInventoryForActualMode = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
		if (properInventoryForActualMode.HaveEveryItemFromList(_recipeInUse.Ingredients))
		{
			properInventoryForActualMode.RemoveItems(_recipeInUse.Ingredients);
			Inventory.AddItems(_recipeInUse.Ingredients);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks a recipe the object's Inventory can cover and starts work; when none fits, the
	/// contents go back to the player and progress is cleared.
	/// </summary>
	public void StartCrafting()
	{
		if (HaveIngredientsForRecipe())
		{
			IsWorking = true;
			_tickTime = Castle.GameMinutesToRealTime(_recipeInUse.ProductionTime);
		}
		else
		{
			StopCrafting();
		}
	}

	public void StopCrafting()
	{
		StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(Inventory, StaticTagFinder.InventoryManager.GetProperInventoryForActualMode());
		IsWorking = false;
		_preparingCrafting = false;
		_timeOfUsage = 0f;
		_timeToAddPerMinute = 0f;
	}

	public void BackToProperInteractionAfterGathering()
	{
		IsWorking = false;
		_itemsReadyToCollect = false;
		_preparingCrafting = false;
		_timeOfUsage = 0f;
		_timeToAddPerMinute = 0f;
		_uiInteractionPanel.StopCollectInteraction();
	}

	/// <summary>
	/// Everything in the object's Inventory, ingredients included, goes to the pile, which opens
	/// for the character.
	/// </summary>
	public void BreakPassiveCrafting(CharacterAction charAction)
	{
		_itemsReadyToCollect = true;
		_preparingCrafting = false;
		IsWorking = false;
		_timeOfUsage = 0f;
		_timeToAddPerMinute = 0f;
		_uiInteractionPanel.SetCollectInteraction(itemsRotted: false);
		MoveItemsToPileAndOpen(charAction);
	}

	private void MoveItemsToPileAndOpen(CharacterAction charAction)
	{
		TryInitPile();
		StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(Inventory, _pile.Inventory);
		_pile.StartInstantInteraction(charAction);
	}

	/// <summary>
	/// Order: waiting output goes to the pile, a running process opens the break-confirmation
	/// window, otherwise the character opens the recipe window or, while preparation is pending,
	/// performs a preparation work lasting PreparationTime game minutes, after which FinishWork
	/// starts the timed phase.
	/// </summary>
	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		if (!_interacting)
		{
			_characterAction = characterAction;
			if (_itemsReadyToCollect)
			{
				MoveItemsToPileAndOpen(_characterAction);
				return false;
			}
			if (IsWorking)
			{
				StaticTagFinder.WindowsManager.UiWindowBreakPassiveCrafting.Init(this, _recipeInUse, _buildingData.GetTranslatedNameWithTier());
				StaticTagFinder.WindowsManager.UiWindowBreakPassiveCrafting.OpenWindow(characterAction.Character);
				_uiInteractionPanel.GetFrontButton().RefreshSprites();
				return false;
			}
			TryStopButtonGlow();
			_uiInteractionPanel.TryCollapseButtons();
			SetInteractionVisibilityState(state: false);
			_interacting = true;
			if (!_preparingCrafting)
			{
				StaticTagFinder.WindowsManager.UiWindowCraftingObject.Init(_characterAction.Character, Recipes, this, _buildingData);
				StaticTagFinder.WindowsManager.UiWindowCraftingObject.OpenWindow(_characterAction.Character);
			}
			else
			{
				_characterAction.TargetInteractive = this;
				float preparationTime = Castle.GameMinutesToRealTime(_recipeInUse.PreparationTime);
				_workType = WorkType.Preparing;
				bool enableAcceleration = InteractiveData != null && InteractiveData.EnableAcceleration;
				Work work = new Work(this.WorkType, 0f, preparationTime, 1, CharacterInterruptableActivityType.DefaultInteraction, false, true, false, true, true, false, CharacterEmotionActivityType.NONE, 1f, enableAcceleration);
				_characterAction.StartWork(work, CharacterStateType.Interruptable);
			}
			_characterAction.IsInteractingWithObject = true;
			return true;
		}
		return false;
	}

	public override void FinishWork(CharacterAction characterAction)
	{
		if (_preparingCrafting)
		{
			_preparingCrafting = false;
			characterAction.BreakWork();
			StartPassiveCrafting();
		}
	}

	/// <summary>
	/// Only the character that started the interaction is handled; cancelling during preparation
	/// returns the ingredients to the current mode's inventory.
	/// </summary>
	public override void BreakWork(CharacterAction characterAction)
	{
		if (_characterAction == characterAction)
		{
			if (_interacting && _preparingCrafting)
			{
				Inventory properInventoryForActualMode = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
				StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(Inventory, properInventoryForActualMode);
				_preparingCrafting = false;
			}
			SetInteractionVisibilityState(state: true);
			_interacting = false;
			_characterAction.TargetInteractive = null;
			_characterAction = null;
		}
	}

	/// <summary>
	/// Created once, hidden and marked looted at the object's position, and linked back to this
	/// object.
	/// </summary>
	private void TryInitPile()
	{
		if (_pile == null)
		{
			PileBaseData data = new PileBaseData
			{
				ShowModelAtStart = false,
				ModelId = 9,
				Position = SimpleTransform.position.ToSiegeVector3(),
				AlreadyLooted = true,
				ShowButtonAtStart = false,
				EnableAcceleration = false,
				LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
			};
			_pile = StaticTagFinder.IODatabase.InstantiatePile(data);
			_pile.SetAssociatedPassiveCraftingObject(this);
		}
	}

	/// <summary>
	/// Progress is kept, so repair resumes where work stopped.
	/// </summary>
	public override void OnBuildingDestroyed()
	{
		if (IsWorking)
		{
			IsWorking = false;
			IsPausedOnBuildingDestroyed = true;
		}
	}

	/// <summary>
	/// Without an interaction panel nothing happens; otherwise waiting output restores the collect
	/// interaction, or work paused by destruction resumes.
	/// </summary>
	public override void OnBuildingRepaired()
	{
		if (!(_uiInteractionPanel != null))
		{
			return;
		}
		if (ItemsReadyToCollect)
		{
			_uiInteractionPanel.SetCollectInteraction(itemsRotted: false);
		}
		else
		{
			if (!IsPausedOnBuildingDestroyed)
			{
				return;
			}
			_uiInteractionPanel.gameObject.SetActive(value: true);
			IsWorking = true;
			IsPausedOnBuildingDestroyed = false;
		}
	}

	/// <summary>
	/// Also sets _recipeInUse. A composter accepts any food and uses the first recipe; otherwise
	/// the first recipe in list order whose every selected ingredient is present in the needed
	/// amount wins.
	/// </summary>
	public bool HaveIngredientsForRecipe()
	{
		if (SpecialBuilding == SpecialBuilding.Composter && Inventory.HaveAnyItemOfType(ItemComponentType.Food))
		{
			_recipeInUse = Recipes[0];
			return true;
		}
		for (int i = 0; i < Recipes.Count; i++)
		{
			bool hasAllIngredients = true;
			for (int j = 0; j < Recipes[i].SelectedSingleIngredients.Count; j++)
			{
				ItemInfo itemInfo = Recipes[i].SelectedSingleIngredients[j];
				if (!Inventory.HaveEnoughItemsOfId(itemInfo.Id, itemInfo.Amount))
				{
					hasAllIngredients = false;
				}
			}
			if (hasAllIngredients)
			{
				_recipeInUse = Recipes[i];
				return true;
			}
		}
		return false;
	}

	private void RegisterToMinuteAction(bool state)
	{
		if (state)
		{
			StaticTagFinder.CoreLoop.RegisterMinuteAction(UpdateProgressEveryMinute);
		}
		else
		{
			StaticTagFinder.CoreLoop.UnregisterMinuteAction(UpdateProgressEveryMinute);
		}
	}

	/// <summary>
	/// Adds one minute's share until _tickTime is reached; the callback after that crafts.
	/// </summary>
	private void UpdateProgressEveryMinute()
	{
		if (IsWorking)
		{
			if (_timeOfUsage < _tickTime)
			{
				_timeOfUsage += _timeToAddPerMinute;
				_uiProgressBar.UpdateBar(Progress);
			}
			else
			{
				CraftItem();
			}
		}
	}

	/// <summary>
	/// The recipe is restored before StartPassiveCrafting reads its ProductionTime, and passing
	/// false keeps the saved _timeOfUsage.
	/// </summary>
	public void RestoreValues(PassiveCraftingObjectSaveGameRow row)
	{
		if (row.IsInventoryNotNull)
		{
			Inventory.SetInventory(row.Inventory);
		}
		if (row.IsRecipeInUseNotNull)
		{
			_recipeInUse = new RecipeData(row.RecipeInUse);
			_tickTime = Castle.GameMinutesToRealTime(_recipeInUse.ProductionTime);
		}
		if (row.IsPileInventoryNotNull)
		{
			TryInitPile();
			_pile.Inventory.SetInventory(row.PileInventory);
		}
		_timeOfUsage = row.TimeOfUsage;
		if (row.IsWorking)
		{
			StartPassiveCrafting(resetTimeOfUsage: false);
		}
		IsPausedOnBuildingDestroyed = row.IsPausedOnBuildingDestroyed;
		_itemsReadyToCollect = row.ItemsReadyToCollect;
		// A destroyed building skips the collect interaction; OnBuildingRepaired restores it
		// later.
		if (_itemsReadyToCollect && !IsDestroyed())
		{
			_uiInteractionPanel.SetCollectInteraction(itemsRotted: false);
		}
	}

	private bool IsDestroyed()
	{
		if (Building != null)
		{
			if (Building.InteractiveObjects.Exists((InteractiveObjectBase x) => x is RepairObject))
			{
				RepairObject repairObject = Building.InteractiveObjects.Find((InteractiveObjectBase x) => x is RepairObject) as RepairObject;
				return repairObject.IsDestroyed;
			}
		}
		return false;
	}
}
