/*
 * Drives the selected character's HUD panel. Once Init has run, ShowCharacter fills the avatar,
 * translated name and profession, six status icons and the profession tooltip. It then splits the
 * registered character cards into left and right holders around the selected one and shifts the
 * panel elements by the number of visible left cards. SetEvents wires unit selection and scavenge
 * start or end to ShowCharacter, SetNewEntryGraphic and SetCharacterCards, and Scavenge mode swaps
 * day and night backgrounds. After a double-click on the portrait, each load-balancer tick
 * recentres the camera on the character until the pointer is released.
 */
using System;using System.Collections.Generic;using I2.Loc;using UnityEngine;using UnityEngine.UI;using UnityEngine.EventSystems;using TMPro;public class UiCharacterPanel:UiBaseObject,ILoadBalancerTick{
    /// <summary>
    /// _startPositions and _dayStatusIconsPosition are captured once by CacheStartPositions and are
    /// the base for every later repositioning. _nightHudStatusIconsOffset moves the status icons
    /// 100 units right in the night layout. _avatarXLeft and _avatarXRight set the avatar image's
    /// local x inside a card, depending on the holder it is placed in.
    /// </summary>
    public float XMove;public Sprite Building;public Sprite Death;public Sprite Guarding;public Sprite Idle;public Sprite Expedition;public Sprite Sleeping;public Sprite Moving;public Sprite Gathering;public Sprite Fighting;public Sprite Hiding;public GameObject DayBackgroundPanel;public GameObject NightBackgroundPanel;public GridLayoutGroup RightGridLayoutGroup;public Image Avatar;public TextMeshProUGUI CharacterNameText;public TextMeshProUGUI CharacterTypeText;public Transform[] ElementsToMove;public Transform HudPivot;public Button Bio;public Button BioNewEntry;public Animator BioNewEntryGlow;public Transform InventorySlotsHolder;public Transform LeftCardsHolder;public Transform RightCardsHolder;public UiCharacterStatusIcon UiCharacterStatusPrefab;public UiCharacterPortrait UiCharacterPortrait;public RectTransform StatusesHolder;public UiCharacterProfessionTooltipHandler ProfessionTooltipHolder;Character _activeCharacter;float _lastClickTimeOnPortrait;bool _portraitPointerDown;bool _statusesInitialized;int _loadBalancerId;Vector2 _dayStatusIconsPosition;Vector3[]_startPositions;bool _positionsCached;List<UiCharacterStatusIcon>_uiStatuses=new List<UiCharacterStatusIcon>();List<UiCharacterCard>_uiCharacterCards=new List<UiCharacterCard>();Vector2 _nightHudStatusIconsOffset=new Vector2(100f,0f);float _avatarXLeft=-34.4f;float _avatarXRight=27f;
    /// <summary>
    /// IsInitialized is set only by Init and gates ShowCharacter; OnCharacterHudInitialized is
    /// raised from Init right after the first character is shown.
    /// </summary>
    public bool IsInitialized{get;private set;}public event Action OnCharacterHudInitialized;void Start(){
        // SetNightHud is registered with the true flag and SetDayHud with the false flag for
        // Scavenge mode, so the backgrounds and status icon position switch as that mode changes.
        // The night position is the cached day position plus the offset, and it stays zero-based
        // until CacheStartPositions has run.
        Type=UiSelectableType;SubscribeToDisabler();StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge,true,SetNightHud);
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge,false,SetDayHud);
    }void SetNightHud(){DayBackgroundPanel.SetActive(false);NightBackgroundPanel.SetActive(true);StatusesHolder.anchoredPosition=_dayStatusIconsPosition+_nightHudStatusIconsOffset;}void SetDayHud(){DayBackgroundPanel.SetActive(true);NightBackgroundPanel.SetActive(false);StatusesHolder.anchoredPosition=_dayStatusIconsPosition;}void OnDestroy(){
        // The null check covers a ScavengeManager that no longer exists at teardown; the selection
        // handlers are on a static event and are removed unconditionally.
        if(StaticTagFinder.ScavengeManager!=null){StaticTagFinder.ScavengeManager.OnScavengeStartedOrEnded-=SetCharacterCards;}
        // Dropping the static event handlers and the load-balancer registration keeps a destroyed
        // panel from being called again.
        UnitsManager.OnUnitSelected-=SetNewEntryGraphic;UnitsManager.OnUnitSelected-=ShowCharacter;RemoveLoadBalancerTick();UnubsribeFromDisabler();
    }public void Init(){
        // The body runs only once. IsInitialized is set before ShowCharacter because ShowCharacter
        // returns early without it.
        if(!IsInitialized){
            AddLoadBalancerTick();IsInitialized=true;ShowCharacter(StaticTagFinder.UnitsManager.SelectedCharacter);
            if(OnCharacterHudInitialized!=null){OnCharacterHudInitialized();}TryClearDeadCharacterCards();
        }
    }public void SetEvents(){UnitsManager.OnUnitSelected+=SetNewEntryGraphic;StaticTagFinder.ScavengeManager.OnScavengeStartedOrEnded+=SetCharacterCards;UnitsManager.OnUnitSelected+=ShowCharacter;}public void TryClearDeadCharacterCards(){
        // Walks the cards backwards from Count-1 to 0. A card whose character has DaysBeingDead
        // above 1 is destroyed, so a value of 1 is kept and 2 is removed. The panel is
        // repositioned only if at least one card was destroyed.
        bool destroyed=false;int i=_uiCharacterCards.Count;
        while(i-->0){if(_uiCharacterCards[i].Character.CharacterSaveGameRow.DaysBeingDead>1){Destroy(_uiCharacterCards[i].gameObject);destroyed=true;}}
        if(destroyed){SetPanelPosition();}
    }public void SetCharacterCards(bool state){
        // state is applied directly as IsHidden, so true hides every card. Hidden cards drop out
        // of the left-side count, which is why the layout is recomputed.
        for(int n=0;n<_uiCharacterCards.Count;n++){_uiCharacterCards[n].IsHidden=state;}
        SetPanelPosition();
    }void CacheStartPositions(){
        if(!_positionsCached){
            // The first call records the current positions as the layout base; every later call
            // leaves them unchanged.
            _dayStatusIconsPosition=StatusesHolder.anchoredPosition;_startPositions=new Vector3[ElementsToMove.Length];
            for(int n=0;n<ElementsToMove.Length;n++)_startPositions[n]=ElementsToMove[n].transform.position;
            _positionsCached=true;
        }
    }public void RegisterCard(UiCharacterCard card){if(!_uiCharacterCards.Contains(card)){_uiCharacterCards.Add(card);}}public void UnregisterCard(UiCharacterCard card){if(_uiCharacterCards.Contains(card)){_uiCharacterCards.Remove(card);}}public void UpdateTick(){if(_portraitPointerDown){StaticTagFinder.CameraSystem.CenterOnPosition(_activeCharacter.Transform.position);}}public void SetNewEntryGraphic(Character character){bool nonRead=!character.BiographyEntered;Bio.gameObject.SetActive(!nonRead);BioNewEntry.gameObject.SetActive(nonRead);BioNewEntryGlow.gameObject.SetActive(nonRead);}public void PortraitPointerDown(bool state){
        // Releasing always ends the hold. A press starts it only if it falls within the
        // double-click interval of the previous press.
        if(!state){_portraitPointerDown=state;}else{
        // GetDoubleClickTime is divided by 1000 to compare with Time.time in seconds. With 500
        // this gives 0.5, so presses at 3.2 and 3.6 s start the hold while 3.2 and 3.8 do not.
        // Every press updates the last-click time.
        if(Mathf.Abs(_lastClickTimeOnPortrait-Time.time)<=(Castle.GetDoubleClickTime()/1000f)){_portraitPointerDown=state;}_lastClickTimeOnPortrait=Time.time;
        }
    }public void ShowCharacter(Character character){
        // Selection events that arrive before Init change nothing.
        if(!IsInitialized)return;_activeCharacter=character;Avatar.sprite=_activeCharacter.Avatar;
        CharacterNameText.text=LanguageManager.Translate(_activeCharacter.NameTag);CharacterTypeText.text=LanguageManager.Translate(_activeCharacter.ProfessionTag);
        // The six icons are created on the first call and reused after that.
        if(!_statusesInitialized){InitializeStatuses();}
        // The indices are fixed: 0 Fatigue, 1 Hunger, 2 Thirst, 3 Health, 4 HitPoints, 5 Morale.
        _uiStatuses[0].Init(_activeCharacter,BaseStats.Fatigue);_uiStatuses[1].Init(_activeCharacter,BaseStats.Hunger);_uiStatuses[2].Init(_activeCharacter,BaseStats.Thirst);
        _uiStatuses[3].Init(_activeCharacter,BaseStats.Health);_uiStatuses[4].Init(_activeCharacter,BaseStats.HitPoints);_uiStatuses[5].Init(_activeCharacter,BaseStats.Morale);
        // Cards are placed into holders before the layout pass because SetPanelPosition counts the
        // IsOnLeftSide flags that SetCardsHolder sets.
        SetCardsHolder(character);SetPanelPosition();SetProfessionTooltip();
    }void SetProfessionTooltip(){var characterBaseData=StaticTagFinder.CharactersDatabase.GetCharacterData(_activeCharacter.Id);if(characterBaseData!=null){ProfessionTooltipHolder.SetProfessionTooltip(characterBaseData);}}void SetPanelPosition(){
        // Counts cards that are on the left, active and not hidden. Each one adds XMove, times the
        // canvas scale factor, to the horizontal offset.
        CacheStartPositions();int activeElementsOffsetOnLeft=0;
        for(int n=0;n<_uiCharacterCards.Count;n++){UiCharacterCard card=_uiCharacterCards[n];if(card.IsOnLeftSide&&card.IsActive&&!card.IsHidden){activeElementsOffsetOnLeft++;}}
        float scaleFactor=UiManager.Instance.Canvas.scaleFactor;
        for(int n=0;n<ElementsToMove.Length;n++){
            Vector3 startOffset=new Vector3(XMove,0f,0f)*activeElementsOffsetOnLeft*scaleFactor;Vector3 startPos=_startPositions[n];
            // Each start position is scaled so its x becomes HudPivot.x minus the offset, and a
            // start x of 0 keeps a factor of 1. For example, with start x 200, pivot x 300, XMove
            // 10, two left cards and scale 1, the offset is 20 and the factor is 280/200 = 1.4.
            // The new x is then 280+20+20 = 320, and y and z are also multiplied by 1.4.
            float hudPivotDistOffset=startPos.x!=0f?(HudPivot.position.x-startOffset.x)/startPos.x:1f;
            ElementsToMove[n].transform.position=(startPos*hudPivotDistOffset)+startOffset+startOffset;
        }
    }void SetCardsHolder(Character selectedCharacter){
        // Cards are sorted by ascending SetAsPlayableIndex; this order decides their sibling order
        // in both holders.
        List<Character>savedCharacters=StaticTagFinder.CharactersRefManager.GetCharactersRef();int templateIndex=selectedCharacter.CharacterSaveGameRow.SetAsPlayableIndex;_uiCharacterCards.Sort((x,y)=>x.Character.CharacterSaveGameRow.SetAsPlayableIndex-y.Character.CharacterSaveGameRow.SetAsPlayableIndex);
        for(int i=0;i<_uiCharacterCards.Count;i++){
            UiCharacterCard actualCard=_uiCharacterCards[i];Character actualCardCharacter=actualCard.Character;int characterTemplateIndex=actualCardCharacter.CharacterSaveGameRow.SetAsPlayableIndex;
            if(actualCardCharacter!=selectedCharacter){
                // Cards with a lower index go left and higher go right. A different character with
                // the same index as the selected one only logs a warning, and its card stays where
                // it is.
                if(characterTemplateIndex<templateIndex){
                    // Left cards are appended in ascending index order.
                    actualCard.transform.SetParent(LeftCardsHolder);Vector3 currentLocalPosition=actualCard.AvatarImage.transform.localPosition;actualCard.AvatarImage.transform.localPosition=new Vector3(_avatarXLeft,currentLocalPosition.y,currentLocalPosition.z);actualCard.IsOnLeftSide=true;
                }else if(characterTemplateIndex>templateIndex){
                    // Each right card is moved to first sibling while the indices ascend, so the
                    // highest index ends up first in RightCardsHolder.
                    actualCard.transform.SetParent(RightCardsHolder);Vector3 currentLocalPosition=actualCard.AvatarImage.transform.localPosition;actualCard.AvatarImage.transform.localPosition=new Vector3(_avatarXRight,currentLocalPosition.y,currentLocalPosition.z);actualCard.transform.SetAsFirstSibling();actualCard.IsOnLeftSide=false;
                }else{Debug.LogWarning("błąd w ustawianiu cards holdera.");}                
            }            
        }
    }public void ShowBio(){if(!TimeController.IsTimeStoppedBySystem()){StaticTagFinder.WindowsManager.UiWindowCharacterBio.Init(_activeCharacter);if(!_activeCharacter.BiographyEntered){StaticTagFinder.CharacterBiographyManager.SetBioReaded(_activeCharacter);SetNewEntryGraphic(_activeCharacter);}}}
    void InitializeStatuses(){
        // Exactly six icons are parented under StatusesHolder, matching indices 0 to 5 used by
        // ShowCharacter.
        for(int n=0;n<6;n++){_uiStatuses.Add(Instantiate(UiCharacterStatusPrefab,StatusesHolder));}_statusesInitialized=true;
    }public void CharacterPanelSetActive(bool state){WantToBeActive=state;ChangeActivity();}public int GetCharacterCardsCount(){return _uiCharacterCards.Count;}
    /// <summary>
    /// Most work activities share the Building sprite, and Walking and Running share Moving. Any
    /// value without a case returns Gathering.
    /// </summary>
    public Sprite GetSpriteByWorkType(WorkType workType){switch(workType){
        case WorkType.None:return Idle;case WorkType.Sleeping:return Sleeping;case WorkType.Guarding:return Guarding;
        case WorkType.Cooking:return Building;case WorkType.ChoppingTrees:return Building;case WorkType.Eating:return Building;
        case WorkType.Healing:return Building;case WorkType.Sheltering:return Building;case WorkType.Building:return Building;
        case WorkType.CatapultHandling:return Building;case WorkType.Walking:return Moving;case WorkType.Gathering:return Gathering;
        case WorkType.Feeding:return Building;case WorkType.Killing:return Fighting;case WorkType.Drinking:return Building;
        case WorkType.Collecting:return Gathering;case WorkType.Fighting:return Fighting;case WorkType.Crafting:return Building;
        case WorkType.Loading:return Building;case WorkType.Demolishing:return Building;case WorkType.Repairing:return Building;
        case WorkType.TakingMedicines:return Building;case WorkType.Running:return Moving;case WorkType.Burying:return Building;
        case WorkType.Reading:return Building;case WorkType.Speaking:return Idle;case WorkType.Storaging:return Building;
        case WorkType.Hiding:return Hiding;case WorkType.Rummaging:return Gathering;case WorkType.Preparing:return Building;case WorkType.PickingVegetables:return Gathering;default:return Gathering;}
    }public void RemoveLoadBalancerTick(){LoadBalancer.SafeUnregister(ref _loadBalancerId,LoadBalancerTickType.UpdateTick,this);}
    /// <summary>
    /// The id returned here is passed by ref to SafeUnregister in RemoveLoadBalancerTick and is
    /// returned by GetId.
    /// </summary>
    public void AddLoadBalancerTick(){_loadBalancerId=StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this,LoadBalancerTickType.UpdateTick);}
    public int GetId(){return _loadBalancerId;}
}
