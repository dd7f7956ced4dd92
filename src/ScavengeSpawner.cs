/*
 * Scene interaction point that, outside the editor, shows a button through which a scavenging
 * character can stop scavenging after confirmation. Its state is active, blocked or neither.
 * InitData takes that state from the save row when one is given, builds the panel and subscribes
 * to scavenge start and end. Trigger nodes change the state later through OnNodeActivated, which
 * refreshes the button, the visibility and the data object. Visibility and map marks read this
 * state, but in the editor the map mark reads the data object instead.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScavengeSpawner : InteractiveObjectBase
{
	#region Properties

	public bool IsBlocked { get; private set; }
	public bool IsActive { get; private set; }
	/// <summary>
	/// True when the spawner is blocked, or when PetsManager.IsPtaki holds and the data has
	/// BlockInDemo set.
	/// </summary>
	public bool IsBlockedOrIsPtakiAndPtakiBlocked => this.IsBlocked || (PetsManager.IsPtaki && this._scavengeSpawnerData.BlockInDemo);

	public override InteractiveBaseData InteractiveData
	{
		get
		{
			return this.interactiveData_;
		}
		set
		{
			this.interactiveData_ = value;
		}
	}
	private ScavengeSpawnerData _scavengeSpawnerData
	{
		get
		{
			return this.InteractiveData as ScavengeSpawnerData;
		}
	}
	#endregion

	#region Messages

	private void Start()
	{
		// Outside the editor the editor-only object is destroyed.
		if (!SiegeEditorMainController.IsEditor && this.EditorObject != null)
		{
			Destroy(this.EditorObject);
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// Clears the character's target and asks for confirmation: confirming stops that character's
	/// scavenge, and cancelling calls BreakWork. It always returns false.
	/// </summary>
	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		this._characterAction = characterAction;
		this._characterAction.TargetInteractive = null;

		string message = LanguageManager.Translate("GuiConfirmationBackScavenge");
		StaticTagFinder.WindowsManager.UiWindowGameDecision.Init(
					delegate
					{
						StaticTagFinder.ScavengeManager.StopScavenge(characterAction.Character);
					},
					message,
					this.BreakWork,
					null,
					false,
					false);

		StaticTagFinder.WindowsManager.UiWindowGameDecision.OpenWindow(characterAction.Character);
		StaticTagFinder.ScavengeManager.CharacterSentToCastle = false;
		this.TryStopButtonGlow();
		return false;
	}

	public override void BreakWork(CharacterAction characterAction)
	{
		base.BreakWork(characterAction);
		StaticTagFinder.ScavengeManager.CharacterSentToCastle = false;
	}

	public override void BreakWork()
	{
		base.BreakWork();
		StaticTagFinder.ScavengeManager.CharacterSentToCastle = false;
		this._uiInteractionPanel.RefreshSprites();
	}

	public void InitData(ScavengeSpawnerData data, InteractiveButtonIconPaths iconPaths, InteractiveBaseDataSaveGameRow row)
	{
		// A second call is ignored, so the data, the panel and the subscriptions are set up only
		// once.
		if (this._dataInitialized)
		{
			return;
		}

		// Saved state overwrites the data's own flags before they are copied.
		if (row != null)
		{
			data.IsActive = row.ScavengeSpawnerData_IsActive;
			data.IsBlocked = row.ScavengeSpawnerData_IsBlocked;
		}

		this.IsActive = data.IsActive;
		this.IsBlocked = data.IsBlocked;
		this.InteractiveData = data;
		this.ButtonPlace = base.transform;
		this.WorkPoint = base.transform;

		if (!SiegeEditorMainController.IsEditor)
		{
			this._uiInteractionPanel = UiManager.Instance.InstantiateInteractionPanel();
			this._uiInteractionPanel.Init(this, this.GetButtonPlaceAndSetIfNeeded);
			this._uiInteractionPanel.SetButtonSpritesForMainButton(iconPaths);
			this._uiInteractionPanel.GetFrontButton().SetButtonInteractable(!this.IsBlockedOrIsPtakiAndPtakiBlocked);

			StaticTagFinder.ScavengeManager.OnScavengeStartedOrEnded += this.SetInteractionVisibilityState;
			this.SetInteractionVisibilityState(this.IsActive || this.IsBlockedOrIsPtakiAndPtakiBlocked);

			// Registers with the visibility manager now if the characters are ready, otherwise
			// once they finish initializing.
			if (StaticTagFinder.CharactersManager.IsInitialized)
			{
				this.RegisterToVisibilityManager();
			}
			else
			{
				StaticTagFinder.CharactersManager.OnCharactersInitialized += this.RegisterToVisibilityManager;
			}
		}

		this._dataInitialized = true;
	}

	/// <summary>
	/// The spawner is visible whenever it is not hidden by a node, is active and the mode is
	/// scavenge, whatever state is passed. Otherwise the passed state survives only for a blocked
	/// spawner in scavenge mode that no node hides, and every other case hides it. For example, a
	/// blocked spawner in scavenge mode passed true stays visible, while an active one outside
	/// scavenge mode is hidden.
	/// </summary>
	public override void SetInteractionVisibilityState(bool state)
	{
		if (_isButtonHiddenByNode || !IsActive || !StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
		{
			state = state && !_isButtonHiddenByNode && (IsActive || IsBlockedOrIsPtakiAndPtakiBlocked) && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE);
		} else
		{
			state = true;
		}
		// Change handling runs only when the visibility actually flips.
		if (state != _isVisible)
		{
			_isVisible = state;
			this.MadeOnInteractionVisibilityStateChange();
		}
	}

	public override void RegisterObject()
	{
		base.RegisterObject();
		StaticTagFinder.ScavengeManager.RegisterScavengeSpawner(this);
	}

	private void TryInitSteamAchievements()
	{
		// Grants the achievement only when there are at least two spawners and every one of them
		// is active.
		var spawners = StaticTagFinder.ScavengeManager.GetScavengeSpawners();
		int spawnersCount = spawners.Count;
		bool initAchievement = true;

		for (int i = 0; i < spawnersCount; i++)
		{
			if (!spawners[i].IsActive)
			{
				initAchievement = false;
				break;
			}
		}
		if (initAchievement && spawnersCount > 1)
		{
			StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_SHORTCUTS);
		}
	}

	protected override void OnNodeActivated(TriggerEffectType effectType, int index)
	{
		// Node effects are ignored entirely when PetsManager.IsPtaki holds and BlockInDemo is set.
		if (PetsManager.IsPtaki && this._scavengeSpawnerData.BlockInDemo)
		{
			return;
		}

		Debug.Log("On node activated " + effectType + "  go: " + gameObject.name);
		UiInteractionButton frontButton = this._uiInteractionPanel.GetFrontButton();
		// Each listed effect sets both flags; an unlisted effect type changes neither flag but
		// still refreshes the visibility and the data below.
		switch (effectType)
		{
			case TriggerEffectType.Activate:
				{
					Debug.Log("activate spawner");
					IsBlocked = false;
					IsActive = true;

					frontButton.SetButtonInteractable(true);
					frontButton.InitTooltip("TooltipReturnToCastle");

					this.TryInitSteamAchievements();
				}
				break;

			case TriggerEffectType.Deactivate:
				{
					Debug.Log("Deactivate spawner");
					IsBlocked = false;
					IsActive = false;

					frontButton.SetButtonInteractable(true);
				}
				break;

			case TriggerEffectType.SetBlocked:
				{
					Debug.Log("set blocked spawner");
					IsBlocked = true;
					IsActive = false;

					frontButton.SetButtonInteractable(false);
					frontButton.InitTooltip("TooltipReturnToCastleBlocked");
				}
				break;
		}

		this.SetInteractionVisibilityState(IsActive || IsBlockedOrIsPtakiAndPtakiBlocked);
		// Writes the flags back into the data object so that it matches the live state.
		this.UpdateData();
	}

	private void UpdateData()
	{
		var scavengeSpawnerData = this.InteractiveData as ScavengeSpawnerData;
		if (scavengeSpawnerData != null)
		{
			scavengeSpawnerData.IsBlocked = this.IsBlocked;
			scavengeSpawnerData.IsActive = this.IsActive;
		}
	}

	public override UiMapMark RegisterMapMark()
	{
		UiMapMark mapMark = null;

		if (SiegeEditorMainController.IsEditor)
		{
			mapMark = EditorSTF.UiEditorManager.UiMap.RegisterMapMark(this);
		}
		else
		{
			// Outside the editor, the mark index and layer are taken from the data before the mark
			// is registered.
			this._currentMapMarkIndex = this.InteractiveData.MapMarkIndex;
			this.mapMarkLayer_ = this._scavengeSpawnerData.MapMarkLayer;

			mapMark = UiManager.Instance.UiMap.RegisterMapMark(this);
			mapMark.SetLayerIndex(this._mapMarkLayer);
		}

		return mapMark;
	}

	public override bool IsMapMarkActive()
	{
		// In the editor the data's flags decide; in play the live flags decide, with the demo
		// block included.
		if (SiegeEditorMainController.IsEditor)
		{
			return this._scavengeSpawnerData.IsActive || this._scavengeSpawnerData.IsBlocked;
		}
		return this.IsActive || this.IsBlockedOrIsPtakiAndPtakiBlocked;
	}

	public MapMarkData GetSelectedMapMarkData()
	{
		return this._scavengeSpawnerData.GetSelectedMarkData();
	}

	public override MapMarkData GetMapMarkData()
	{
		if (SiegeEditorMainController.IsEditor)
		{
			if (this._scavengeSpawnerData.IsActive)
			{
				return this._scavengeSpawnerData.GetActiveMarkData();
			}
			else if (this._scavengeSpawnerData.IsBlocked)
			{
				return this._scavengeSpawnerData.GetBlockedMarkData();
			}
			else
			{
				return null;
			}
		}

		// Active takes precedence over blocked, and a spawner that is neither has no mark.
		if (this.IsActive)
		{
			return this._scavengeSpawnerData.GetActiveMarkData();
		}
		else if (this.IsBlockedOrIsPtakiAndPtakiBlocked)
		{
			return this._scavengeSpawnerData.GetBlockedMarkData();
		}
		else
		{
			return null;
		}
	}

	#endregion

	#region Fields

	public GameObject EditorObject;

	private InteractiveBaseData interactiveData_;
	private bool _dataInitialized;

	#endregion
}
