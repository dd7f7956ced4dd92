/*
 * Represents one character as a Unity component: it holds the character's identity, stats,
 * equipment and speeches, and handles the switch from alive to dead. Initialize copies a
 * CharacterData into this component and its sibling components and creates a CharacterSaveGameRow;
 * if the data marks the character dead, it runs the death setup at once without the dying
 * animation. Kill is the death path during play: it calls SetDeadCharacter, then fires the death
 * event, morale changes, notifications, selection of another character and the end-game check.
 * IsAlive is set only in Initialize and SetDeadCharacter, and selection, speech and fog-of-war
 * logic all read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// When this component is added, Unity also adds IdAssigner and FowTarget; the FowTarget is
/// switched on and off below according to playability, life and game mode.
/// </summary>
[RequireComponent(typeof(IdAssigner),typeof(FowTarget))]
public class Character : MonoBehaviour, IEquatable<Character>, IDeadCharacter
{
    public delegate void CharacterDiesEventHandler(Character character);

    /// <summary>
    /// Static, so one subscription hears every character's death; Kill raises it only when a living
    /// character dies.
    /// </summary>
    public static event CharacterDiesEventHandler OnCharacterDies;    
    /// <summary>
    /// Raised through CallOnCharacterStateChanged at the end of Initialize and when a living
    /// character is killed.
    /// </summary>
    public event Action<Character> OnCharacterStateChange;

    public uint Id; // id assigned by idassigner
    public bool GodMode;
    
    public CharacterBehaviourType BehaviourType;
    public CharacterNoise Noise;
    
    public Transform ProgressBarHolder;
            
    public Collider FovCollider;
    public string NameTag;
    public string BiographyTag;
    public string ProfessionTag;    
    
    public Sprite Avatar;    
    public Sprite AvatarSelected;
    public Sprite AvatarGrey;
    public CharacterSightRange CharacterSightRange;
    public CharacterAction Action;
    public CharacterEquipment VisibileEquipment;    
    public CharacterEquipmentOld Equipment;
    public CharacterSpeech Speech;
    public CharacterStatistics Statistics;
    public CharacterDie CharacterDie;

    public CharacterPerksModifier CharacterPerksModifier;
	public FowTarget FowTarget;

    public PileObject PileObjectPrefab;
    public RottingCorpse RottingCorpsePrefab;
    public MecanimController MecanimControllerPrefab;

    public bool IsHidden;
    public bool IsScavenging;
    public bool BiographyEntered;

    private BooleanAction _onBaseGameEnableFowAndHighlight;

    /// <summary>
    /// Created lazily: the first access adds a one-slot Inventory component and caches it, and
    /// later accesses return the cached one.
    /// </summary>
    public Inventory PlayerHiddenInventory
    {
        get
        {
            if (playerHiddenInventory_ == null)
            {
                playerHiddenInventory_ = gameObject.AddComponent<Inventory>();
                playerHiddenInventory_.Slots = 1;
            }
            return playerHiddenInventory_;
        }        
    }

    public CharacterSaveGameRow CharacterSaveGameRow;
    
    private Inventory playerHiddenInventory_;

    public DeathType DeathReason;
    public bool CharacterSuicided;   
    public bool CharacterRunAway; 
    public bool WasSelectedInactive;
    public Vector2 LastReachedExpeditionPosition = Vector2.zero;
    public Vector2 CurrentExpeditionPosition = Vector2.zero;
    public bool HaveUnsucessfulMedicineTake;
    public bool HaveUnsucessfulBandageTake;
    public bool TakenHerbalMedicine;  
    public bool TakenMedicine;
    public bool SleptEnoughHours;  
    public bool NewDisease; //every new day  
    public bool HittedByArrowToday; 
    /// <summary>
    /// Item IDs, resolved through the item database by IsAnyBandageTaken and IsAnyMedicineTaken.
    /// </summary>
    public List<int> HealItemsApplied = new List<int>(); // ID ITEMS
	public List<RecentlyDeadCharacter> DeadFriendsCounter;

    private Transform _transform;


    private string _deathSketch = "GUI_Sketch_CharacterKilled";
    public HighlightingSystem.Highlighter HighlighterReference;
    public bool IsPlayable;
    private PileBaseData _pileBaseData;
    /// <summary>
    /// The scavenging flag must match the scavenge mode: while scavenge mode is on, only the
    /// scavenger can be selected, and otherwise only non-scavengers. For example, mode off and
    /// IsScavenging true gives false. Characters that pass this test still must be alive, and the
    /// game mode must not be NightChoices.
    /// </summary>
    public bool IsSelectable
    {
        get
        {
            if (StaticTagFinder.ScavengeManager.IsScavengeModeOn)
            {
                if (!IsScavenging)
                {
                    return false;
                }
            }
            else if (IsScavenging)
            {
                return false;
            }

            GameMode gameMode = StaticTagFinder.GameModeManager.ActualMode;
  
            return IsAlive && gameMode != GameMode.NightChoices;
        }
    }

    public string ReasonOfDeath
    {
        get { return DeathTypeToString(DeathReason); }
    }

    /// <summary>
    /// Caches the component's transform on first access and reuses it afterwards.
    /// </summary>
    public Transform Transform
    {
        get
        {
            if (_transform == null)
            {
                _transform = transform;
            }
            return _transform;
        }
    }

    public PileObject PileObject
    {
        get { return PileObjectPrefab; }        
    }

    public RottingCorpse RottingCorpse
    {
        get { return RottingCorpsePrefab; }        
    }


    /// <summary>
    /// These accessors return the assigned fields unchanged; Awake needs MecanimController to be
    /// assigned because it sets its Character back-reference there.
    /// </summary>
    public MecanimController MecanimController
    {
        get { return MecanimControllerPrefab; }       
    }
    


    public Gender Gender { get; private set; }

    public bool IsCharacter
    {
		get { return true; }
	}

	public bool IsSelected
	{
		get { return StaticTagFinder.UnitsManager.SelectedCharacter == this; }
	}


    public bool IsActor
    {
        get { return StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.Actor).Contains(this); }
    }

    public bool CanSpeak
    {
        get
        {
            return IsAlive && Action.WorkType != WorkType.Sleeping;
        }
    }

    /// <summary>
    /// Returns true only when fatigue, health and hit points are all at or above HighestLevel and
    /// today's restored fatigue is still below the cap for the place (bed or ground). Because
    /// &amp;&amp; binds tighter than ||, the cap test picks the ground or bed limit by IsItBed. For
    /// example, full stats on the ground with FatigueGivenToday below MaxFatigueRestoredOnGround
    /// gives true, and once it reaches that cap the result is false.
    /// </summary>
    public bool CantSleep(bool IsItBed)
    {
        bool fatigueHealthCondition = Statistics.Fatigue >= CharacterConstants.HighestLevel && Statistics.Health >= CharacterConstants.HighestLevel && Statistics.HitPoints >= CharacterConstants.HighestLevel;
        bool notEnoughFatigueRestored = ((!IsItBed) && (Statistics.FatigueGivenToday >= InteractiveConstants.MaxFatigueRestoredOnGround) || (IsItBed) && (Statistics.FatigueGivenToday >= InteractiveConstants.MaxFatigueRestoredInBed));

        return (fatigueHealthCondition) && (!notEnoughFatigueRestored);       
    }

    public bool IsAlive { get; private set; }

    public bool IsInsideCastle { get; private set; }


    public int InstanceId { get; private set; }

    public PileBaseData GetCharacterPileBaseData
    {
        get { return _pileBaseData;}
    }

    /// <summary>
    /// InstanceId is captured here for Equals. A default perks modifier exists before Initialize
    /// replaces it.
    /// </summary>
    private void Awake()
    {
        InstanceId = GetInstanceID();
        CharacterPerksModifier = new CharacterPerksModifier();
        MecanimController.Character = this;
    }

    /// <summary>
    /// CharacterSaveGameRow exists only after Initialize, so destroying an uninitialized character
    /// leaves the save data untouched.
    /// </summary>
    private void OnDestroy()
    {
        if ( CharacterSaveGameRow != null)
        {
            CharacterSaveGameRow.IsBodyRemoved = true;
        }
    }

    public void CharacterGoesInOutCastle(bool goesInside)
    {
        IsInsideCastle = goesInside;
        
    }

    /// <summary>
    /// Two references count as equal when they wrap the same Unity object, compared by the instance
    /// ID taken in Awake.
    /// </summary>
    public bool Equals(Character other)
    {
        return other.InstanceId == InstanceId;
    }

	/// <summary>
	/// The save row is built from the raw data first, and the remaining fields are copied from the
	/// data after that. In the siege editor, starting items and the backpack refresh are skipped.
	/// </summary>
	public void Initialize(CharacterData data)
    {
        CharacterSaveGameRow = new CharacterSaveGameRow(data);

	    // The missing modifier is written back into the passed data object, so the caller's
	    // CharacterData changes too.
	    if (data.PerkModifiers == null)
	    {
	        data.PerkModifiers = new CharacterPerksModifier();
	    }

	    CharacterPerksModifier = new CharacterPerksModifier(data.PerkModifiers);
		Id = data.Id;
		BehaviourType = data.CharacterType;
		NameTag = data.Name;

		Statistics.Hunger = data.Hunger;
		Statistics.Thirst = data.Thirst;
		Statistics.Fatigue = data.Fatigue;
		Statistics.HitPoints = data.HitPoints;

        Statistics.Morale = data.Morale;
        Statistics.LongTermMorale = data.LongTermMorale;
        Statistics.Health = data.Health;

        BiographyTag = data.Biography;
		ProfessionTag = data.Profession;
        
		Avatar = data.Avatar;
		AvatarSelected = data.AvatarSelected; // just in case
		AvatarGrey = data.AvatarGrey;
        
        Equipment.Backpack.SetStartSlots(data.InventorySlotsNumber);

		Gender = data.Gender;
        
	    if (!SiegeEditorMainController.IsEditor)
	    {
	        Equipment.InitStartingItems(data);
	    }

        // Health of zero or below marks the character dead even if IsDead is false; when IsDead is
        // true, SetDeadCharacter below sets IsAlive to false anyway.
        IsAlive = data.Health > 0;

		VisibileEquipment.Initialize(data.Gender);
		VisibileEquipment.InitVisibleEquipment(data);

        BiographyEntered = data.BiographyEntered;

        if (HighlighterReference != null)
        {
            HighlighterReference.UpdateRenderers(false);    
        }


        // Speech IDs from the data are resolved one by one, and IDs the database doesn't return
        // are skipped; this loop doesn't filter duplicates.
        for ( int i = 0; i < data.Speeches.Count; i++)
        {
            Speech speech = StaticTagFinder.SpeechDB.ReturnSpeechById(data.Speeches[i]);

            if ( speech != null)
            {
                Speech.Speeches.Add(speech);
            }
        }

        // This fixed set of speech IDs is added to every initialized character, skipping
        // unresolved IDs and speeches already in the list.
        List<int> idAnimations = new List<int>() {106, 120, 121, 122, 123, 124, 125};

        for ( int i = 0; i < idAnimations.Count; i++)
        {
            Speech speech = StaticTagFinder.SpeechDB.ReturnSpeechById(idAnimations[i]);

            if ( speech != null && !Speech.Speeches.Contains(speech))
            {
                Speech.Speeches.Add(speech);
            }
        }

        // A character loaded as dead gets its corpse at once (skipDyingAnimation is true) and is
        // registered as Dead, because death events are on.
        if ( data.IsDead)
        {
            SetDeadCharacter(data.DeathReason, true, true, true);
        }

        // Listeners are notified before the backpack refresh, so they see the stats but not yet
        // the refreshed backpack.
        CallOnCharacterStateChanged();

	    if (!SiegeEditorMainController.IsEditor)
	    {
	        Equipment.Backpack.Refresh();
	    }
    }


    /// <summary>
    /// The index is assigned only once, while it is still -1, as one more than the highest index
    /// found. For example, if the highest existing index is 3, this character gets 4. Fog-of-war
    /// visibility and animator culling then follow whether the character is playable and alive.
    /// </summary>
    public void TrySetNewSetAsPlayableIndex()
    {
        if (IsPlayable && IsAlive && CharacterSaveGameRow.SetAsPlayableIndex == -1)
        {
            int highestSetAsPlayableIndex = (StaticTagFinder.CharactersManager.FindLastSetAsPlayableIndex());    
            CharacterSaveGameRow.SetAsPlayableIndex = highestSetAsPlayableIndex + 1;
        }
        
		FowTarget.enabled = (IsPlayable && IsAlive);
        MecanimController.Animator.cullingMode = (IsPlayable && IsAlive) ? AnimatorCullingMode.AlwaysAnimate : AnimatorCullingMode.CullUpdateTransforms;
    }


    /// <summary>
    /// wasAlive is read before SetDeadCharacter clears IsAlive, so the one-time effects run only on
    /// the first kill. These are breaking work, the static event, destroying the overhead UI,
    /// morale, notifications, reselection, Castle.CharacterKill and the state-change event. A
    /// repeated Kill on a dead character still re-saves the data and re-runs the end-game check.
    /// </summary>
    public void Kill(DeathType deathType, NotificationType typeOfDeath = NotificationType.DeathKilled, bool triggerDeathEvents = true)
    {
        Debug.Log(NameTag + " was killed", this);

        // This line will work only if the game scene mode is SCAVENGE, so this character should need to be removed from scene
        bool characterAttackedInRaid = (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) &&
                                        StaticTagFinder.ScavengeManager.ScavengerCharacter == this);

        bool wasAlive = IsAlive;
        if(wasAlive && IsPlayable)
        {
            AnalyticsManager.AddCharacterDeathAnalytics(NameTag, Castle.Day, deathType);
        }
        // When attacked in the raid, no corpse is activated; activateCorpse is false in that case.
        SetDeadCharacter(deathType, !characterAttackedInRaid, triggerDeathEvents);

        if(wasAlive)
        {
			Action.BreakWork();
            OnCharacterDies?.Invoke(this);
            // The overhead progress-bar UI object is destroyed only on the first death, so a
            // repeated kill doesn't touch it again.
            Destroy(Action.ProgressBar.UiCharacterAboveHead.gameObject);

            if(!IsActor)
            {
                if(IsPlayable)
                {
                    AnalyticsManager.AddCharacterDeathAnalytics(NameTag, Castle.Day, deathType);
                }
                if(triggerDeathEvents)
                {
                    TryAddEndGameNote(typeOfDeath);
					StaticTagFinder.CharactersManager.ChangeAllCharactersMorale(CharacterMoraleChangeReason.DeathOfFriend, OtherConstants.MoraleChangeAfterDeathOfFriend);
                    StaticTagFinder.UiNotificationsManager.TryAddNewNotification(typeOfDeath, transform, this);
                }
                if(!characterAttackedInRaid)
                {
                    SelectNextCharacter();
                }
            }
            if(triggerDeathEvents)
            {
                Castle.CharacterKill(this);
            }
            CallOnCharacterStateChanged();
        }
        // Saved after SetDeadCharacter, so the row records IsAlive as false and the new
        // DeathReason.
        CharacterSaveGameRow.SetData(this);

        if (characterAttackedInRaid)
        {
            CharacterSaveGameRow.IsBodyRemoved = true; 
            // Corpses registered to StaticTagFinder.CharactersRefManager arent removed if scene is going to raid,
            // so they will appear in raid, but should not be saved in game (we dont want them to appear later in castle)
        }
        else
        {
            FowTarget.enabled = false;
        }

        // The dead-days counter restarts only on the first death, and not for despawns.
        if (wasAlive && deathType != DeathType.Despawned)
        {
            CharacterSaveGameRow.DaysBeingDead = 0;
        }
        // Without death events, the whole GameObject is destroyed at once, and OnDestroy then
        // marks the body as removed in the save row.
        if(triggerDeathEvents)
        {
            Action.MecanimController.RequestActivityState(CharacterStateType.Dead);
        }
        else
        {
            Destroy(gameObject);
        }
        
        

        // This runs after every Kill. In the raid case it runs only when the game is not lost: it
        // records the pile data and then stops scavenging for this character.
        if(Castle.EndGameConditionsMet())
        {
            StaticTagFinder.GameStateManager.LostGame(EndGameReason.LoseCharactersDied);
        }
        else
        {
            if (characterAttackedInRaid)
            {
                UpdatePileBaseData();

                StaticTagFinder.ScavengeManager.StopScavenge(this, true);
            }
        }

        
    }

    /// <summary>
    /// Maps the notification type to a summary text tag. Any other type leaves the tag empty, but
    /// the note is still added with the death sketch and the character ID.
    /// </summary>
    private void TryAddEndGameNote(NotificationType typeOfDeath)
    {
        string deathReason = string.Empty;

        switch (typeOfDeath)
        {
            case NotificationType.DeathHunger:
                deathReason = "EndGameSummary_Death_Hunger";
                break;
            case NotificationType.DeathThirst:
                deathReason = "EndGameSummary_Death_Thirst";
                break;
            case NotificationType.DeathKilled:
                deathReason = "EndGameSummary_Death_Wounds_Killed";
                break;
            case NotificationType.DeathWounds:
                deathReason = "EndGameSummary_Death_Woundes_Worse";
                break;
            case NotificationType.DeathIllness:
                deathReason = "EndGameSummary_Death_Sickness";
                break;
        }

        EndGameNoteData endGameNoteData = new EndGameNoteData()
        {
            ImageName = _deathSketch,
            CharacterId = (int)Id,
            TextTag = deathReason
        };

        UiManager.Instance.UiEndGame.AddEndGameNote(endGameNoteData);

    }

    /// <summary>
    /// Records a pile at the character's current position with no items, already looted and with
    /// its button visible; GetCharacterPileBaseData returns it afterwards.
    /// </summary>
    private void UpdatePileBaseData()
    {
        _pileBaseData = new PileBaseData()
        {
            ShowModelAtStart = false,
            ShowButtonAtStart = true,
            ModelId = 9,
            Items = new List<RandomValue>(),
            Position = transform.position.ToSiegeVector3(),                
            AlreadyLooted = true,
            LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
        };
    }

    /// <summary>
    /// Acts only when the dying character is the selected one. It prefers the castle's next
    /// controllable character; otherwise, if any playable characters are registered, it falls back
    /// to the list scan.
    /// </summary>
    private void SelectNextCharacter()
    {
        Character character = StaticTagFinder.UnitsManager.SelectedCharacter;
        List<Character> controllableCharacters = StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.Playable);

        if (character == this && Castle.GetNextControllableCharacter(character) != null)
        {
            StaticTagFinder.UnitsManager.TryToSelectUnit(Castle.GetNextControllableCharacter(character), true);
        }
        else if (character == this && controllableCharacters.Count >= 1)
        {
            SelectFirstAliveNextCharacter(controllableCharacters);
        }
    }

    /// <summary>
    /// Selects the first living, non-scavenging character in list order; if there is none, it hands
    /// this character to SelectUnactiveUnit.
    /// </summary>
    private void SelectFirstAliveNextCharacter(List<Character> characters)
    {
        for (int i = 0; i < characters.Count; i++)
        {
            Character nextCharacter = characters[i];

            if (nextCharacter.IsAlive && !nextCharacter.IsScavenging) // cant select character that went scavenge
            {
                nextCharacter.Action.Select();
                return;
            }
        }

        StaticTagFinder.UnitsManager.SelectUnactiveUnit(this);
    }

    /// <summary>
    /// The corpse is reset to the parent's origin and told to destroy its parent when it finishes;
    /// the pile object is flagged as holding a dead character's inventory.
    /// </summary>
    public void ActivateRottingCorpse()
    {
        RottingCorpse.gameObject.SetActive(true);
        RottingCorpse.transform.localPosition = Vector3.zero;
        RottingCorpse.DestroyParentAfterFinish = true;
        PileObject.DeadCharacterInventory = true;
    }

    /// <summary>
    /// Both checks return true on the first applied item with the matching heal component, and
    /// false for an empty list.
    /// </summary>
    public bool IsAnyBandageTaken()
    {
        for (int i = 0; i < HealItemsApplied.Count; i++)
        {

            if (StaticTagFinder.ItemDatabase.GetItemRefByItemID(HealItemsApplied[i]).HasComponent(ItemComponentType.HealWounds))
            {
                return true;
            }
        }
        return false;
    }
    public bool IsAnyMedicineTaken()
    {
        for (int i = 0; i < HealItemsApplied.Count; i++)
        {

            if (StaticTagFinder.ItemDatabase.GetItemRefByItemID(HealItemsApplied[i]).HasComponent(ItemComponentType.HealSickness))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collision and navigation are turned off and both animator layers are set to Dead before the
    /// corpse handling. When skipDyingAnimation is set, the corpse appears and the animator snaps
    /// to dead at once; otherwise a coroutine waits for the dying animation. The corpse is
    /// activated only when activateCorpse and triggerDeathEvents are both true. Without death
    /// events, the character is unregistered rather than registered as Dead.
    /// </summary>
    private void SetDeadCharacter(DeathType deathType, bool activateCorpse, bool triggerDeathEvents, bool skipDyingAnimation = false)
    {
        DeathReason = deathType;
        
        IsAlive = false;
        
        Action.CapsuleCollider.enabled = false;
        Action.NavMeshAgent.isStopped =  true;
        Action.MecanimController.RequestMovementState(CharacterStateType.Dead);
        Action.MecanimController.RequestActivityState(CharacterStateType.Dead);
        
        if (skipDyingAnimation)
        {
            HighlighterReference.enabled = false;

            if(activateCorpse && triggerDeathEvents)
            {
                ActivateCorpse();    
            }
            Action.MecanimController.SetInstantDeadAndDisableAnimator();
        }
        else
        {
			StartCoroutine(ActivateCorpseWithDelay(activateCorpse, triggerDeathEvents));            
        }

		if (triggerDeathEvents)
		{
			StaticTagFinder.CharactersRefManager.SetCharacterAs(this, CharacterType.Dead);
		}
		else
		{
			StaticTagFinder.CharactersRefManager.ForceUnregisterCharacter(this);
		}
    }

    /// <summary>
    /// The highlight is switched off before the wait, so a dying character is not highlighted
    /// during its animation.
    /// </summary>
    private IEnumerator ActivateCorpseWithDelay(bool activateCorpse, bool triggerDeathEvents)
    {
        HighlighterReference.enabled = false;

        yield return WaitConstants.CharacterDieAnimationDelay;

        if(activateCorpse && triggerDeathEvents)
        {
            ActivateCorpse();    
        }
    }

    /// <summary>
    /// The backpack becomes the corpse's pile inventory: a non-empty backpack enables the pile for
    /// looting, and an empty one lets the corpse be got rid of directly.
    /// </summary>
    private void ActivateCorpse()
    {
        ActivateRottingCorpse();
        
        Equipment.Backpack.SetPileInventory();

        if (Equipment.Backpack.Items.Count > 0)
        {
            PileObject.enabled = true;
        }
        else
        {
            RottingCorpse.AllowToGetRidOfCorpse();
        }
    }

    /// <summary>
    /// Death types without a case here give an empty string rather than a translated text.
    /// </summary>
    private string DeathTypeToString(DeathType deathType)
    {
        switch (deathType)
        {
            case DeathType.BleededOut:
                return LanguageManager.Translate("DeathSuicide");

            case DeathType.Killed:
                return LanguageManager.Translate("DeathKilled");

            case DeathType.OnExpedition:
                return LanguageManager.Translate("DeathDiedOnExpedition");

            case DeathType.SkyFallenOnHead:
                return LanguageManager.Translate("DeathSkyFallenOnHead");

            case DeathType.Starved:
                return LanguageManager.Translate("DeathStarvedToDeath");

            case DeathType.Suicide:
                return LanguageManager.Translate("DeathSuicide");

            case DeathType.Thirst:
                return LanguageManager.Translate("DeathDiedFromThirst");   
            
            case DeathType.Illness:
                return LanguageManager.Translate("DeathCoughedOutLoungs");



            default:
                return string.Empty;
        }
    }


    /// <summary>
    /// The null check lets this run safely when no listener is subscribed.
    /// </summary>
    public void CallOnCharacterStateChanged()
    {
        if(OnCharacterStateChange != null)
        {
            OnCharacterStateChange(this);
        }
    }



    /// <summary>
    /// Only items that heal sickness or wounds are considered, and the item's own CanBeUsed decides
    /// for this character.
    /// </summary>
    public bool CanApplyItemForHeal(Item item)
    {
        if (item.HasComponent(ItemComponentType.HealSickness) || item.HasComponent(ItemComponentType.HealWounds))
        {
            return item.CanBeUsed(this);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Must be started with StartCoroutine. The real-time wait is not affected by Time.timeScale,
    /// so the body hides even while the game is paused.
    /// </summary>
    public IEnumerator HideCharacterBody()
    {
        yield return new WaitForSecondsRealtime(0.2f);
        
        MecanimController.gameObject.SetActive(false);
    }

    /// <summary>
    /// The stored handle lets EnableFowTargetAndHighlight unregister itself, so the action runs
    /// only on the first switch to Castle mode.
    /// </summary>
    public void OnBaseGameEnableFowAndHighlight()
    {
        _onBaseGameEnableFowAndHighlight = StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Castle, true, EnableFowTargetAndHighlight);
    }

    private void EnableFowTargetAndHighlight()
    {
        FowTarget.enabled = true;
        HighlighterReference.enabled = true;
        StaticTagFinder.GameModeManager.UnRegisterGameModeChangedAction(GameMode.Castle, _onBaseGameEnableFowAndHighlight);
    }
    
}
