/*
 * Handles the player's control of characters: choosing one by hotkey or cycling, moving characters
 * over the NavMesh, and starting attacks. Its tick is registered with a load balancer in
 * InitManager and removed in OnDestroy. Each tick reads keys to select a character or center the
 * camera on one. Move orders pass through CanTargetBeReached, which uses GetPath to place the
 * destination on the NavMesh and compute a path into the shared _path. MoveCharacter then rechecks
 * reach in scavenge mode and hands the path to the character's NavMeshAgent. InitManager must run
 * before any move request, because it creates _path.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

public class UnitsManager : MonoBehaviour, ILoadBalancerTick
{
    public delegate void UnitSelectedEventHandler(Character Character);

    /// <summary>
    /// The event is static, so handlers outlive any single instance. SelectUnactiveUnit and
    /// TryToSelectUnit invoke it without a null check.
    /// </summary>
    public static event UnitSelectedEventHandler OnUnitSelected;

    public SpriteRenderer MoveIndicator;

    public Character SelectedCharacter { get; private set; }

    /// <summary>
    /// Throws when no character is selected.
    /// </summary>
    public CharacterAction SelectedCharacterAction { get { return SelectedCharacter.Action; } }

    public Character PreviousCharacter { get; private set; }
     
    public void AddOrRemoveAudioListenerToSelectedUnit(bool startingScavange)
    {
        // When scavenging starts, the scavenger gets a listener and the camera's listener is
        // turned off, so only one is active. When it ends, listeners are destroyed on all
        // characters and the camera's listener is turned back on.
        if (startingScavange)
        {
            if (StaticTagFinder.ScavengeManager.ScavengerCharacter != null)
            {
                StaticTagFinder.ScavengeManager.ScavengerCharacter.GetOrAddComponent<AudioListener>();
                StaticTagFinder.CameraSystem.AudioListener.enabled = false;
            }
        }
        else
        {
            var characters = StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.All);
            for(int i = 0; i < characters.Count; i++)
            {
                var audioListener = characters[i].GetComponent<AudioListener>();
                if (audioListener != null)
                {
                    Destroy(audioListener);
                }
            }
            StaticTagFinder.CameraSystem.AudioListener.enabled = true;
        }
    }

	private int _loadBalancerId;

    public void InitManager()
    {
        // Fix pathfinding not finishing on long paths computing under normal fps target (40+)
        NavMesh.pathfindingIterationsPerFrame = 750;
        // This single path object is reused by every move and reachability call.
        _path = new NavMeshPath();
        AddLoadBalancerTick();
    }

    void OnDestroy()
    {
        // The event is static, so each handler is removed here to keep it from outliving this
        // instance.
        if (OnUnitSelected != null)
            foreach (UnitSelectedEventHandler d in OnUnitSelected.GetInvocationList())
                OnUnitSelected -= d;
        RemoveLoadBalancerTick();
    }

    public void UpdateTick()
    {
        // Input is ignored while the system has stopped time.
        if (TimeController.IsTimeStoppedBySystem())
        {
            return;
        }

        // The else-if chain lets only one action happen per tick. NextCharacter reacts to key
        // release, while the other keys react while held, so holding them repeats the action each
        // tick.
        if (SiegeInput.GetKeyUp(SiegeKeyCode.NextCharacter))
            SelectNextUnit();
        else
        if (SiegeInput.GetKey(SiegeKeyCode.CentreCamera) && !SelectedCharacter.IsScavenging)
            StaticTagFinder.CameraSystem.CenterOnPosition(SelectedCharacter.Transform.position);
        else if (SiegeInput.GetKey(SiegeKeyCode.Select1stCharacter))
        {
            // Hotkeys 1 to 4 map to zero-based positions in the playable order.
            SelectUnit(0);
        }
        else if (SiegeInput.GetKey(SiegeKeyCode.Select2ndCharacter))
        {
            SelectUnit(1);
        }
        else if (SiegeInput.GetKey(SiegeKeyCode.Select3rdCharacter))
        {
            SelectUnit(2);
        }
        else if (SiegeInput.GetKey(SiegeKeyCode.Select4thCharacter))
        {
            SelectUnit(3);
        }
    }

    public void BreakWorkOfAllPlayableCharacters()
    {
        var characters = StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.Playable);
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].Action.BreakWork();
        }
    }

    public void SetSelectedUnitInventoryActive()
    {
        SelectedCharacter.Equipment.Backpack.ActiveInventory = true;
    }

    public void SelectUnactiveUnit(Character character)
    {
        // Unlike TryToSelectUnit, this skips the IsSelectable check and leaves PreviousCharacter
        // unchanged.
        SelectedCharacter = character;
        character.WasSelectedInactive = true;
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
        OnUnitSelected(character);
        if (PreviousCharacter != null)
        {
            PreviousCharacter.CallOnCharacterStateChanged();
        }
        SelectedCharacter.CallOnCharacterStateChanged();
        character.Equipment.Backpack.Refresh();
    }

    public void TryToSelectUnit(Character character, bool initSelectAnimation = true)
    {
        // A non-selectable character leaves both the selection and PreviousCharacter untouched.
        if (!character.IsSelectable)
        {
            return;
        }

        PreviousCharacter = SelectedCharacter;
        SelectedCharacter = character;

        // When the same character is selected again, this deselect block is skipped, but the event
        // and refreshes below still run.
        if (character != null && PreviousCharacter != null && PreviousCharacter != SelectedCharacter)
        {
            PreviousCharacter.CallOnCharacterStateChanged();
            PreviousCharacter.Equipment.SetBackpackActive(false);
            InventorySlot.ForceStopDraggingItem();
            SelectedCharacter.Action.ProgressBar.UiCharacterAboveHead.SetIndicatorOnCharacterSelected(initSelectAnimation);
            PreviousCharacter.Action.ProgressBar.UiCharacterAboveHead.SetIndicatorOnCharacterDeselected();
        }

        Debug.LogFormat("[Units] Select character: {0}", SelectedCharacter.NameTag);
        OnUnitSelected(SelectedCharacter);
        SelectedCharacter.CallOnCharacterStateChanged();
        SelectedCharacter.Equipment.ActiveInventoryContentMayChanged();
        SelectedCharacter.Equipment.Backpack.Refresh();
    }

    public bool SendSelectedCharacterTo(Vector3 destination, bool forceClosestPoint = true)
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            // Clicks over UI elements are ignored. Player orders use interaction range 1 and show
            // the indicator.
            return TryMoveCharacter(destination, SelectedCharacterAction, true, forceClosestPoint, false, 1);
        }
        return false;
    }

    public bool SendCharacterTo(Vector3 destination, CharacterAction characterAction, float interactiveDistance, bool forceClosestPoint = true, bool forceDesination = false)
	{
		// The distance is truncated to int, so 2.7 becomes 2.
		return TryMoveCharacter(destination, characterAction, false, forceClosestPoint, forceDesination, (int) interactiveDistance);
	}

    #region OrderingCharacters
    NavMeshPath _path;

    /// <summary>
    /// Tries to move the SELECTED character to the given position (indicator)
    /// </summary>
    public bool SetDestinationOfSelectedUnit(Vector3 destination, bool forceClosestPoint = true)
    {
        var workType = SelectedCharacterAction.ProgressBar.WorkType;
        // These work types allow a move even while the progress bar blocks movement.
        var canMoveToTargetInNotAllowedMoveState = workType == WorkType.Crafting || workType == WorkType.Cooking
                                                   || workType == WorkType.Loading || workType == WorkType.Demolishing
                                                   || workType == WorkType.Building || workType == WorkType.Repairing;
        // A move is allowed when movement is not blocked, the work has ended, the game is in
        // scavenge mode, or the work type can be interrupted.
        if (!SelectedCharacterAction.ProgressBar.IsBlockingMoving || SelectedCharacterAction.ProgressBar.HasWorkEnded
	        || StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) || canMoveToTargetInNotAllowedMoveState)
        {
            // Outside scavenge mode, the target must lie inside the castle.
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) ||
                PrineRel.Tools.IsPositionInsideCastle(destination))
            {
                // The destination is replaced by the point placed on the NavMesh, and _path is
                // recomputed.
                var reachable = CanTargetBeReached(destination, SelectedCharacterAction.transform.position, out _path, out destination, forceClosestPoint);
                if (reachable)
                {
                    // Current work is broken only after the target is confirmed reachable.
                    SelectedCharacterAction.BreakWork();
                    return MoveCharacter(destination, reachable, SelectedCharacterAction, true, _path);
                }
            }
            else
            {
                StaticTagFinder.AudioController.PlayCantWorkSound();
                return false;
            }
        }
        // Reached both when movement is blocked and when an allowed order's target cannot be
        // reached.
        StaticTagFinder.AudioController.PlayCantWorkSound();
        return false;
    }

    /// <summary>
    /// Select character that can be playable in current location
    /// </summary>
    public void SelectNextUnit()
    {
        // Falls back to selecting the current character again when no next one is found.
        var nextCharacter = Castle.GetNextControllableCharacter(SelectedCharacter);

        if (nextCharacter != null)
        {
            TryToSelectUnit(nextCharacter);
        }
        else
        {
            TryToSelectUnit(SelectedCharacter);
        }
    }

    /// <summary>
    /// Select unit with a certain NUMBER (number) in the player's team
    /// </summary>
    /// <param name="number">The selected character will be the number selected</param>
    public void SelectUnit(int number)
    {
        var characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        // The list is sorted as returned, with no local copy made here. A number past the end
        // selects the current character again.
        characters.Sort(delegate (Character a, Character b) { return a.CharacterSaveGameRow.SetAsPlayableIndex.CompareTo(b.CharacterSaveGameRow.SetAsPlayableIndex); });
        var selectedCharacter = number < characters.Count ? characters[number] : null;

        if (selectedCharacter != null)
        {
            TryToSelectUnit(selectedCharacter);
        }
        else
        {
            TryToSelectUnit(SelectedCharacter);
        }
    }

    bool TryMoveCharacter(Vector3 destination, CharacterAction characterAction, bool showIndicator, bool forceClosestPoint = true, bool forceDesination = false, int interactionRange = 1)
    {
        // Both calls share the _path field, so the path passed on is the one just computed.
        var reachable = CanTargetBeReached(destination, characterAction.transform.position, out _path, out destination, forceClosestPoint, forceDesination, interactionRange);
        return MoveCharacter(destination, reachable, characterAction, showIndicator, _path);
    }

    public bool MoveCharacter(Vector3 destination, bool canReachTarget, CharacterAction characterAction, bool isOrderedByPlayer, NavMeshPath path)
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) && canReachTarget)
        {
            // The check uses squared distance to the nearest scavenge spawner, with a limit of 15
            // (about 3.87 units). For example, a point 3 units away gives 9 and passes.
            var maxDistanceFromSpawnpoint = (StaticTagFinder.ScavengeManager.GetClosestScavengeSpawner(characterAction.Character).SimpleTransform.position - destination).sqrMagnitude <= 15;
            var pathLength = NavmeshController.GetPathLength(path);
            // && binds tighter than ||, so a target is reachable if it is near a spawner with a
            // finite path, or if the path length is under DestinationTooFarAwayAtScavengeSquered
            // regardless of spawner.
            canReachTarget = maxDistanceFromSpawnpoint && pathLength < float.MaxValue || pathLength < CharacterConstants.DestinationTooFarAwayAtScavengeSquered;
        }
        if (!canReachTarget)
        {
            // The line is spoken by SelectedCharacter even when another character was ordered.
            StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.CannotGoThere, SpeechType.Error), SelectedCharacter);
            if (isOrderedByPlayer)
            {
                StaticTagFinder.AudioController.PlayItemErrorSound();
            }
            return false;
        }

        // The agent follows the path already computed, instead of pathfinding again.
        characterAction.NavMeshAgent.SetPath(path);
        characterAction.CheckMovementSpeed(false);

        if (isOrderedByPlayer)
        {
            // The indicator and sound appear only for player orders.
            ShowMoveIndicator(destination, canReachTarget);
            StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[1]);
        }
        return true;
    }

    public bool CanTargetBeReached(Vector3 destination, Vector3 startPos, out NavMeshPath path, out Vector3 targetDestination, bool forceClosestPoint = true, bool forceDesination = false, int interactionRange = 1)
    {
        // The out parameter is assigned the _path field at the end, so every caller receives the
        // same object, which the next call overwrites.
        destination = GetPath(destination, startPos, _path, interactionRange, forceClosestPoint);

        // A path counts as reachable only when it is complete and has at least one corner.
        var reachable = _path.status == NavMeshPathStatus.PathComplete && _path.corners.Length > 0;
        Vector3 pos;
        // Fallback: when the path is incomplete, a path is computed to the closest point within
        // interactionRange. targetDestination still returns destination, not pos.
        if (!reachable && forceClosestPoint && NavmeshController.GetClosestPoint(destination, startPos, out pos, interactionRange, forceClosestPoint))
        {
            NavMesh.CalculatePath(startPos, pos, -1, _path);
            reachable = _path.status == NavMeshPathStatus.PathComplete && _path.corners.Length > 0;
        }

        path = _path;
        targetDestination = destination;
        return reachable;
    }

    public Vector3 GetPath(Vector3 destination, Vector3 startPos, NavMeshPath path, int range, bool closestPoint = true)
	{
		NavMeshHit navMeshHit;
		var initialDestination = destination;
		// Looks for a NavMesh point within 1 unit across all areas (mask -1).
		var isValidDestination = NavMesh.SamplePosition(destination, out navMeshHit, 1f, -1);
		if (!isValidDestination)
		{
			// When the closest-point search is off or fails, the target is taken from a ray cast
			// from the mouse cursor, even for orders the player did not give. RaycastAll results
			// are not sorted by distance, so the first qualifying hit in returned order wins.
			if (!closestPoint || !NavmeshController.GetClosestPoint(initialDestination, startPos, out destination, range, false))
			{
				var ray = StaticTagFinder.CameraMain.ScreenPointToRay(Input.mousePosition);
				var allHits = Physics.RaycastAll(ray);
				foreach (var hit in allHits)
				{
					if (NavMesh.SamplePosition(hit.point, out navMeshHit, 1f, -1))
					{
						destination = navMeshHit.position;
						break;
					}
				}
			}
		}

		// The path is computed even when no valid point was found. In that case its status is not
		// PathComplete.
		NavMesh.CalculatePath(startPos, destination, -1, path);

		return destination;
	}

	public void SendCharacterToAttack(FightTarget enemy)
    {
        Debug.LogError("Will try to send character to attack");
        // A character with a ranged weapon and ammo targets the enemy. Otherwise it starts a melee
        // attack, which may be an assassination.
        if (SelectedCharacter.Equipment.HasEquippedRangedWeaponAndAmmo())
        {
	        Debug.LogError("SelectedEnemyToAttack");
            SelectedCharacterAction.FightingObject.SelectedEnemyToAttack(enemy);
        }
        else
        {
            var canAssasinate = CanAssasinate(enemy);
            SelectedCharacterAction.FightingObject.StartMeleeAttack(enemy, canAssasinate);
        }
    }

    public bool CanAssasinate(FightTarget enemy)
    {
        var hasNoFollowers = SelectedCharacter.CharacterDie.Followers.Count == 0;
        var enemyDie = enemy as EnemyDie;
        var dist = Vector3.Distance(enemy.transform.position, SelectedCharacter.transform.position);
        // && binds tighter than ||, so assassination needs no followers and either being within
        // AssasinateMaxDistance, or being hidden and within HiddenAssasinateMaxDistance.
        hasNoFollowers &= dist <= CharacterConstants.AssasinateMaxDistance || dist <= CharacterConstants.HiddenAssasinateMaxDistance && SelectedCharacter.IsHidden;
        return hasNoFollowers;
    }
    #endregion

    #region MovementIndicator

    void ShowMoveIndicator(Vector3 pos, bool canReachTarget)
    {
        // The indicator spawns 0.3 units above the point and is destroyed after 0.4 seconds.
        var indicator = Instantiate(MoveIndicator);
        var additionalUp = new Vector3(0, .3f, 0);
        indicator.transform.position = pos + additionalUp;
        Destroy(indicator.gameObject, 0.4f);
    }

    #endregion

    bool IsInDistance2D(Vector3 startPos, Vector3 endPos, float desiredDistance)
    {
        // Measures horizontal distance and ignores height. For example, (0,5,0) to (3,0,4) gives
        // 5.
        var checkDistance = System.Math.Sqrt(System.Math.Pow(endPos.x - startPos.x, 2) + System.Math.Pow(endPos.z - startPos.z, 2));
        if (checkDistance <= desiredDistance)
            return true;
        return false;
    }

	public void RemoveLoadBalancerTick()
	{
		// The id is passed by ref so the unregister helper can update the stored value.
		LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
	}

	public void AddLoadBalancerTick()
	{
		// The returned id is kept so GetId and RemoveLoadBalancerTick can refer to this
		// registration.
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
	}

	public int GetId()
	{
		return _loadBalancerId;
	}
}
