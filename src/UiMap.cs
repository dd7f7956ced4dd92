/*
 * Drives the in-game map window. It sizes a map image and converts the world positions of
 * registered marks and of the scavenger into image positions. It toggles between a zoomed view
 * centred on the player mark and a zoomed-out view that shows districts. Other objects call
 * RegisterMapMark and UnregisterMapMark to keep a dictionary and a list of UiMapMark instances in
 * step, and opening, zooming and orientation changes walk that list to refresh icons, positions,
 * visibility and rotation. A scavenge-select mode, entered through OpenScavengeSelectMap, reuses
 * the image inside the night-choices holder, hides the ordinary layers and shows selectable
 * spawner marks. SetZoom is the step both modes pass through, and it reads _isZoomed,
 * _scavengeSelectMode and _scavenger, so those must be set before it runs.
 */
using System.Collections.Generic;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiMap : UiMapBase
{
    public GameObject MapHolder;
    public  MapDistrictsController MapDistrictsController;

    public Button CloseButton;
    public Button ZoomButton;
    public Button CompassRoseButton;

    public UiInteractionButton UiMapButton;
    public UiInteractionButton UiSecondMapButton;

    public RectTransform MapImageRect;
    public RectTransform MaskRect;
    public RectTransform ClickRaycastRect;


    public RectTransform MapImageRotationRect;

    public UiPlayerMapMark UiPlayerMapMarkPrefab;

    private UiPlayerMapMark _uiPlayerMapMark;

    /// <summary>
    /// Every layer here is switched on when the normal map opens and off in scavenge-select mode,
    /// which hides the ordinary marks.
    /// </summary>
    public Transform[] AllLayers;

    /// <summary>
    /// Marks with layer index 0, 1 and 2 are parented here. Layer0 is shown only while zoomed, and
    /// the player mark is created on Layer2.
    /// </summary>
    public Transform Layer0;
    public Transform Layer1;
    public Transform Layer2;


    public UiMapMark UiMapMarkPrefab;


    public float Multipler;
    public int OffsetX;
    public int OffsetY;

    public bool DebugRefreshMarkPositions;

    /// <summary>
    /// Keyed by the world object, so a duplicate registration returns the existing mark. The list
    /// holds the same marks for indexed loops and is updated together with the dictionary on
    /// register and unregister.
    /// </summary>
    private Dictionary<IMapMark, UiMapMark> _mapMarks = new Dictionary<IMapMark, UiMapMark>();
    private List<UiMapMark> _allActiveMapMarks = new List<UiMapMark>();


    /// <summary>
    /// Resolved on every read. In scavenge-select mode it is the night-choices window's holder,
    /// otherwise MapHolder, so SetActive calls follow the current mode.
    /// </summary>
    private GameObject _currentMapHolder
    {
        get 
        {
            return _scavengeSelectMode ? StaticTagFinder.WindowsManager.UiWindowNightChoices.MapHolder.gameObject : MapHolder;
        }
    }


    public RectTransform MapImageHolder;


    public Image Map;

    private bool _isZoomed = false;
    private float _doubleClickIntervalTime = 0.25f;//(in second, interval time with which double-click would be regard and respond)

    /// <summary>
    /// Seconds since the first left click, counted only while _leftClicked is set, and reset once
    /// it reaches _doubleClickIntervalTime.
    /// </summary>
    private float _lastClickTime = 0;
    private bool _leftClicked = false;

    private bool _scavengeSelectMode;
    /// <summary>
    /// The player's choice of a camera-aligned map. It is kept through scavenge-select mode, which
    /// forces north-up without overwriting it.
    /// </summary>
    private bool _cameraOrientation;

    /// <summary>
    /// Camera yaw in degrees at which the map image needs no rotation. SetOrientantion subtracts it
    /// from the current camera yaw.
    /// </summary>
    private float _northRotation = 120;

    /// <summary>
    /// Scale and offset applied to MapImageHolder only in scavenge-select mode.
    /// SetMapImageHolderPosition restores scale one and offset zero otherwise.
    /// </summary>
    private Vector3 _mapImageHolderScavengeSelectScale = new Vector3(0.9f, 0.9f, 1f);
    private Vector2 _mapImageHolderScavengeSelectPosition = new Vector2(0,-45);

    /// <summary>
    /// Set once a sprite is assigned, so later SetMapSpriteBasedOnLayer calls skip the resource
    /// load unless forced.
    /// </summary>
    private bool _isMapSpriteSetUp;

    private Character _scavenger;


    /// <summary>
    /// Captured in Awake and restored whenever the map zooms out, which undoes the centring done on
    /// zoom in.
    /// </summary>
    private Vector2 _zoomedOutPos;

    public Vector3 DebugRotation;

    private UiTextTooltip _uiZoomButtonTooltip;
    private UiTextTooltip _uiOrientationRoseTooltip;

    /// <summary>
    /// WorldPosToMapPos scales by this value, so marks must be repositioned whenever _isZoomed
    /// changes.
    /// </summary>
    protected override int _currentMapSize
    {
        get
        {
           return  _isZoomed ? _zoomedSize : _defaultSize;
        }
    }

    private void Awake()
    {
        // Read before any zoom has moved the rect, so it holds the layout's zoomed-out position.
        _zoomedOutPos = this.MapImageRect.anchoredPosition;
        _uiZoomButtonTooltip = ZoomButton.gameObject.AddComponent<UiTextTooltip>();
        _uiZoomButtonTooltip.TooltipTranslationTag = "GuiMapZoomShortcut";

        // On the first call this creates the compass-rose tooltip, then sets its text for the
        // current orientation.
        RefreshOrientationButtonTooltip();

    }

    // Use this for initialization
    void Start ()
    {
        // In the editor scene the map stays unwired, with no day action and no button listeners.
        if(SiegeEditorMainController.IsEditor) return;
    
        // Hides the first map button at the start of every new day.
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.High, () => { UiMapButton.gameObject.SetActive(false); });
        UiMapButton.Button.onClick.AddListener(MapButtonClick);
        UiMapButton.SetButtonSprites(StaticTagFinder.IODatabase.MapButtonIcon, null, null);
        UiSecondMapButton.Button.onClick.AddListener(MapButtonClick);
        UiSecondMapButton.SetButtonSprites(StaticTagFinder.IODatabase.MapButtonIcon, null, null);
    }

    public void Update()
    {

        // The map key toggles the window only in scavenge mode, and not while the console is open.
        if (SiegeInput.GetKeyDown(SiegeKeyCode.Map) && !SiegeEditorMainController.IsEditor &&
            !SiegeInput.IsConsoleRunning)
        {
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge))
            {
                ChangeMapActivity();
            }
        }

        // Scrolling down while zoomed zooms out, and scrolling up while zoomed out zooms in. Other
        // combinations do nothing.
        if (_isOpen && SiegeInput.MouseScrollAxis != 0)
        {
            if (_isZoomed && SiegeInput.MouseScrollAxis < 0)
            {
                this.SetZoom(false);
            }
            else if (_isZoomed == false && SiegeInput.MouseScrollAxis > 0)
            {
                this.SetZoom(true);
            }
        }

      
        // Unscaled time keeps the double-click window running while the game is paused. For
        // example, at 60 fps about 15 frames pass before 0.25 s is reached and the pending click
        // is dropped.
        if(_leftClicked)
        {
            _lastClickTime += Time.unscaledDeltaTime;

            if (_lastClickTime >= _doubleClickIntervalTime)
            {
                _lastClickTime = 0;
                _leftClicked = false;
            }
        }
    }

    /// <summary>
    /// From a fresh state, the first call only arms _leftClicked. The second call, with
    /// _lastClickTime still under the interval, toggles the zoom.
    /// </summary>
    public void PointerDoubleClick()
    {
        PointerClick();
        PointerClick();
    }

    /// <summary>
    /// Clicks are ignored in scavenge-select mode, and a null eventData counts as a left click. The
    /// first click arms the timer, and a second click within 0.25 s toggles the zoom and disarms
    /// it.
    /// </summary>
    public void PointerClick(PointerEventData eventData = null)
    {
        if (_scavengeSelectMode)
            return;

        if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
            return;

        if (_leftClicked && _lastClickTime < _doubleClickIntervalTime)
        {
            SetZoom(!_isZoomed);
            _leftClicked = false;
            _lastClickTime = 0;
        }
        else _leftClicked = true;
    }

    public void SetMapEnabled(bool state)
    {
        _currentMapHolder.SetActive(state);
    }

    private void MapButtonClick()
    {
        ChangeMapActivity();
    }

    /// <summary>
    /// An open request is refused while any other window is open, but a close always goes through.
    /// </summary>
    public void ChangeMapActivity()
    {
        if(_isOpen)
        {
            CloseWindow(null, true);
        }
        else if (!StaticTagFinder.WindowsManager.IsAnyWindowOpen())
        {
            OpenWindow(null);
        }
    }

    /// <summary>
    /// Clears the pending click so that a click before closing cannot pair with one after
    /// reopening. It zooms out before hiding the holder, so the next opening starts from the
    /// default size.
    /// </summary>
    protected override void CloseThisWindow(Character character)
    {
        _leftClicked = false;
        _lastClickTime = 0;

        SetZoom(false);
        _currentMapHolder.SetActive(false);

        UiSecondMapButton.gameObject.SetActive(false);
        StaticTagFinder.MouseController.SetDefaultCursor();

        MapDistrictsController.TryHideActiveDistricts();

    }

    protected override void OpenThisWindow(Character Character)
    {
        // Removes spawner marks left by an earlier scavenge-select session. It leaves that mode
        // before _currentMapHolder is read, so the normal MapHolder is the one shown.
        for (int i = 0; i < _uiScavengeMapMarks.Count; i++)
        {
            Destroy(_uiScavengeMapMarks[i].gameObject);
        }

        _uiScavengeMapMarks.Clear();
        _scavengeSelectMode = false;
        _selectedScavengeSpawn = null;

        // Restores the layers that scavenge-select mode switched off.
        for (int i = 0; i < AllLayers.Length; i++)
            AllLayers[i].gameObject.SetActive(true);

        _currentMapHolder.SetActive(true);
        _startScavengeLayerHolder.SetActive(false);

        SetMapImageHolderPosition();

        RefreshAllMarkIcons();
        SetAllMarksActivity();

        // _scavenger must be assigned before SetZoom, which places the player mark for that
        // character and centres on it.
        _scavenger = StaticTagFinder.ScavengeManager.ScavengerCharacter;
        // Moves the image holder back under MapHolder, since it may have been shown in the
        // night-choices holder.
        MapImageHolder.SetParent(_currentMapHolder.transform);

        SetZoom(true);

        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[8]);
        // _scavengeSelectMode was cleared above, so this always shows the second button here.
        UiSecondMapButton.gameObject.SetActive(!_scavengeSelectMode);
    }

  

    public void CloseWindowClick()
    {
        CloseWindow(null, true);
    }

    public void ZoomClick()
    {
        SetZoom(!_isZoomed);
    }

    /// <summary>
    /// Creates the player mark on Layer2 on first use and reuses it afterwards. Its tooltip shows
    /// the character's name tag.
    /// </summary>
    private void SetPlayerMapMark(Character character)
    {
        if (_uiPlayerMapMark == null)
            _uiPlayerMapMark = Instantiate(UiPlayerMapMarkPrefab, Layer2);

        _uiPlayerMapMark.SetCharacter(character);
        _uiPlayerMapMark.UiTextTooltip.TooltipTranslationTag = character.NameTag;

        SetMarkPosOnMap(_uiPlayerMapMark, character.transform.position);
    }


    protected override void RefreshThisWindow()
    {

    }

    /// <summary>
    /// The mode flag and _scavenger are set first so that _currentMapHolder and SetZoom see
    /// scavenge-select mode, and SetZoom then zooms out with the buttons kept hidden. Ordinary
    /// layers are turned off after the marks are refreshed. Spawner marks are then built on
    /// MapImageRect with a default already selected.
    /// </summary>
    public void OpenScavengeSelectMap(Character scavenger)
    {
        // Once the mode flag is set, _currentMapHolder returns this same holder, so the two
        // SetActive calls below act on one object.
        _startScavengeLayerHolder = StaticTagFinder.WindowsManager.UiWindowNightChoices.MapHolder.gameObject;

        _scavengeSelectMode = true;
        _scavenger = scavenger;

        SetZoom(false);

        CloseButton.gameObject.SetActive(false);
        ZoomButton.gameObject.SetActive(false);
        CompassRoseButton.gameObject.SetActive(false);

        _startScavengeLayerHolder.SetActive(true);

        _currentMapHolder.SetActive(true);

        RefreshAllMarkIcons();
        SetAllMarksActivity();

        SetMapImageHolderPosition();

        for (int i = 0; i < AllLayers.Length; i++)
            AllLayers[i].gameObject.SetActive(false);

        InitScavengeSpawnersMapMarks(MapImageRect);
    }

    /// <summary>
    /// For example, in scavenge-select mode the holder is drawn at 0.9 scale and 45 units lower.
    /// Otherwise it is drawn at full scale with no offset.
    /// </summary>
    private void SetMapImageHolderPosition()
    {
        if (_scavengeSelectMode)
        {
            MapImageHolder.localScale = _mapImageHolderScavengeSelectScale;
            this.MapImageHolder.anchoredPosition = _mapImageHolderScavengeSelectPosition;
        }
        else
        {
            MapImageHolder.localScale = Vector3.one;
            this.MapImageHolder.anchoredPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// Returns the first spawner mark that is active and not blocked. It returns null, with a
    /// different error, both for an empty list and for a list with no usable entry.
    /// </summary>
    private UiScavengeMapMark GetDefaultScavengeSpawnPoint()
    {
        for (int i = 0; i < _uiScavengeMapMarks.Count; i++)
        {
            UiScavengeMapMark spawn = _uiScavengeMapMarks[i];
            if (spawn.ScavengeSpawner.IsBlockedOrIsPtakiAndPtakiBlocked == false && spawn.ScavengeSpawner.IsActive)
            return spawn;
        }

        if (_uiScavengeMapMarks.Count > 0)
        {
            Debug.LogError("Can't find any active and not blocked map mark");
            return null;
        }
        else
        {
            Debug.LogError("Can't find any scavenge map mark");
            return null;
        }
    }

    public ScavengeSpawner GetSelectedScavengeSpawner()
    {
        return _selectedScavengeSpawn.MapMarkObject as ScavengeSpawner;
    }

    /// <summary>
    /// Calls CloseThisWindow directly, which zooms out and hides the current holder, here the
    /// night-choices one.
    /// </summary>
    public void StartScavengeClick()
    {
        CloseThisWindow(null);
    }

    /// <summary>
    /// This path positions the marks itself, because SetZoom is not called here.
    /// </summary>
    public void OpenDebugMap()
    {
        _currentMapHolder.SetActive(true);
        RefreshAllMarkIcons();
        SetAllMarksPositions();
        SetAllMarksActivity();
    }

    private void RefreshAllMarkIcons()
    {
        for (int i = 0; i < _allActiveMapMarks.Count; i++)
        {
            UiMapMark mark = _allActiveMapMarks[i];
            mark.RefreshIconAndTooltip();
        }
    }

    private void SetAllMarksPositions()
    {
        for (int i = 0; i < _allActiveMapMarks.Count; i++)
        {
            UiMapMark mark = _allActiveMapMarks[i];
            SetMarkPosOnMap(mark, mark.MapMarkObject.GetPostion());
        }
    }

    private void SetAllMarksToDefaultState()
    {
        for (int i = 0; i < _allActiveMapMarks.Count; i++)
        {
            _allActiveMapMarks[i].SetDefaultIconAndBackground();
        }
    }

    public void CloseDebugMap()
    {
        _currentMapHolder.SetActive(false);
    }


    /// <summary>
    /// Each mark's visibility follows its world object's IsMapMarkActive at the time of the call.
    /// </summary>
    private void SetAllMarksActivity()
    {
        for (int i = 0; i < _allActiveMapMarks.Count; i++)
        {
            UiMapMark mark = _allActiveMapMarks[i];
            mark.SetActiveState(mark.MapMarkObject.IsMapMarkActive());
        }
    }

    /// <summary>
    /// Returns the existing mark without instantiating when the object is already registered. New
    /// marks start under MapImageRect until SetLayerIndex reparents them.
    /// </summary>
    public UiMapMark RegisterMapMark(IMapMark mapMarkObject)
    {
        UiMapMark mark;
        if (!_mapMarks.ContainsKey(mapMarkObject))
        {
            mark = Instantiate(UiMapMarkPrefab, MapImageRect);
            mark.Init(mapMarkObject, this);
            _mapMarks.Add(mapMarkObject, mark);
            _allActiveMapMarks.Add(mark);
            return mark;
        }
        else
        {
            return _mapMarks[mapMarkObject];
        }
    }


    /// <summary>
    /// Hides the current tooltip and replays pointer-enter on the rose so the new text appears at
    /// once.
    /// </summary>
    public void OrientantionRoseClick()
    {
        SetOrientantion(!_cameraOrientation);
        StaticTagFinder.TooltipManager.HideTooltip();
        _uiOrientationRoseTooltip.OnPointerEnter(null);
    }

    /// <summary>
    /// In scavenge-select mode the stored choice is left untouched. For example, a camera yaw of
    /// 200 gives 200 - 120 = 80 degrees for the map and the rose, and marks get -80 so their icons
    /// stay upright on screen. North-up resets the map, the rose and the marks to zero.
    /// </summary>
    public void SetOrientantion(bool isCameraOrientantion)
    {
        if (!_scavengeSelectMode)
            _cameraOrientation = isCameraOrientantion;

        RectTransform compassRect = CompassRoseButton.gameObject.transform as RectTransform;

        float desiredRotation = 0;

        if (isCameraOrientantion)
        {
            float currentCameraRotation = StaticTagFinder.CameraSystem.CameraRotateHolder.localEulerAngles.y;

            desiredRotation = currentCameraRotation - _northRotation;
            MapImageRotationRect.localEulerAngles = new Vector3(0, 0, desiredRotation);
            compassRect.localEulerAngles = new Vector3(0, 0, desiredRotation);
        }
        else
        {
            compassRect.localEulerAngles = Vector3.zero;
            MapImageRotationRect.localEulerAngles = Vector3.zero;
        }

        SetRotationOfAllMapMarks(-desiredRotation);
        RefreshOrientationButtonTooltip();
    }

    private void SetRotationOfAllMapMarks(float desiredRotation)
    {
        for (int i = 0; i < _allActiveMapMarks.Count; i++)
        {
            UiMapMark mark = _allActiveMapMarks[i];
            mark.SetRotation(desiredRotation);
        }

        _uiPlayerMapMark.SetRotation(desiredRotation);
    }

    private void RefreshOrientationButtonTooltip()
    {
        if (_uiOrientationRoseTooltip == null)
            _uiOrientationRoseTooltip = CompassRoseButton.gameObject.AddComponent<UiTextTooltip>();

        _uiOrientationRoseTooltip.TooltipTranslationTag = _cameraOrientation ? "GuiMapOrientationSwitchToNorth" : "GuiMapOrientationSwitchToCamera";
    }


    /// <summary>
    /// Builds a Resources path from the map name of the selected game layer and loads that sprite.
    /// The flag is set only when the sprite name differed, so if the current sprite already
    /// matched, the load runs again on the next call. The heightmap of the same name is loaded each
    /// time this block runs, if a WorldHeightmap exists.
    /// </summary>
    public void SetMapSpriteBasedOnLayer(bool forceSet = false)
    {
        if (!_isMapSpriteSetUp || forceSet)
        {
            RenderMapTest layer = StaticTagFinder.IODatabase.GetEnviroLayerGameObject(StaticTagFinder.StartingGameSettingsManager
                .StartingGameSettings.SelectedGameLayer).GetComponent<RenderMapTest>();
            string mapName = layer.MapNameToSave;
            string mapPath = string.Format("UISystems/Map/{0}", mapName);
            Sprite sprite = (Sprite)Resources.Load(mapPath, typeof(Sprite));

            if (Map.sprite.name != mapName)
            {
                Map.sprite = sprite;
                _isMapSpriteSetUp = true;
            }

            WorldHeightmap worldHeightmap = FindObjectOfType<WorldHeightmap>();
            if (worldHeightmap != null)
            {
                worldHeightmap.LoadHeightmap(mapName);
            }
        }
    }

    /// <summary>
    /// The order of steps matters. _isZoomed is set first so the resize and mark positioning use
    /// the new size, and centring needs the player mark already placed. The zoomed-out position
    /// then overrides any centring, and ClickRaycastRect is offset last by the opposite of the
    /// final map position. Districts are active only when zoomed out.
    /// </summary>
    public void SetZoom(bool state)
    {
        _isZoomed = state;
        MapImageHolder.anchoredPosition = Vector2.zero;
        this.MapImageRect.SetWidth(_currentMapSize);
        this.MapImageRect.SetHeight(_currentMapSize);
        SetMapSpriteBasedOnLayer(false);
        Layer0.gameObject.SetActive(state);
        SetAllMarksPositions();
        SetPlayerMapMark(_scavenger);
        CloseButton.gameObject.SetActive(!_scavengeSelectMode && _isOpen);
        ZoomButton.gameObject.SetActive(!_scavengeSelectMode && _isOpen);
        CompassRoseButton.gameObject.SetActive(!_scavengeSelectMode && _isOpen);

        if (state)
        {
            CenterOnMapMark(_uiPlayerMapMark);
            MapDistrictsController.TryHideActiveDistricts();
        }

        // Reapplies the orientation after the marks were repositioned, with scavenge-select mode
        // forcing north-up.
        SetOrientantion(_cameraOrientation && !_scavengeSelectMode);
        if (!state)
        {
            MapImageRect.anchoredPosition = _zoomedOutPos;
        }

        if (MapDistrictsController != null)
            MapDistrictsController.SetActiveState(!state);

        ClickRaycastRect.anchoredPosition = -this.MapImageRect.anchoredPosition;
    }

    /// <summary>
    /// Forces a layout pass so the mark's anchored position is current, then shifts the map so that
    /// point sits at half the zoomed size. For example, with a zoomed size of 2000 and a mark at
    /// (1200, 400), the map moves to (-200, 600). The halving uses integer division.
    /// </summary>
    public void CenterOnMapMark(UiMapMark uiMapMark)
    {
        Canvas.ForceUpdateCanvases();

        float centerPos = _zoomedSize / 2;
        Vector2 playerPos = uiMapMark.RectTransform.anchoredPosition;
        MapImageRect.anchoredPosition = new Vector2(centerPos - playerPos.x, centerPos - playerPos.y);
    }

    /// <summary>
    /// The list entry is removed even if the mark's object was already destroyed, because Unity's
    /// null check then reports null.
    /// </summary>
    public void UnregisterMapMark(IMapMark mapMarkObject)
    {
        if (_mapMarks.ContainsKey(mapMarkObject))
        {
            UiMapMark mark = _mapMarks[mapMarkObject];
            _allActiveMapMarks.Remove(mark);
            if (mark != null)
            {
                Destroy(mark.gameObject);
            }

            _mapMarks.Remove(mapMarkObject);
        }
    }

    /// <summary>
    /// Logs an error with the world object's name when it was never registered.
    /// </summary>
    public void SetMapMarkActive(IMapMark mapMark, bool state)
    {
        if (_mapMarks.ContainsKey(mapMark))
        {
            _mapMarks[mapMark].SetActiveState(state);
        }
        else 
        {
            Debug.LogErrorFormat("Can't change state of mapMark {0} desired state: {1} ", ((MonoBehaviour)mapMark).gameObject.name, state);
        }
    }

    /// <summary>
    /// Only 0, 1 and 2 are valid. Any other index logs an error and leaves the mark under its
    /// current parent.
    /// </summary>
    public override void SetLayerIndexForMapMark(UiMapMark uiMapMark, int layerIndex)
    {
        switch (layerIndex)
        {
            case 0:
            {
                uiMapMark.RectTransform.SetParent(Layer0);
                break;
            }

            case 1:
            {
                uiMapMark.RectTransform.SetParent(Layer1);
                break;
            }
            case 2:
            {
                uiMapMark.RectTransform.SetParent(Layer2);
                break;
            }

            default:
            {
                Debug.LogError("Wrong index for map mark " + layerIndex);
                break;
            }
        }
    }

    #region Debug

    /// <summary>
    /// Converts the mouse offset from the map image's lower-left world corner into a fraction of
    /// the map size, then into world X and Z between the borders. It raycasts down from height 1500
    /// at that point, then repositions the player mark and all marks.
    /// </summary>
    private void DebugPostions()
    {
        if (SiegeEditorMainController.IsEditor == false && _currentMapHolder.activeSelf &&
                 StaticTagFinder.UnitsManager.SelectedCharacter != null &&
                      StaticTagFinder.UnitsManager.SelectedCharacter != null)
        {
            Vector3[] v = new Vector3[4];
            Map.rectTransform.GetWorldCorners(v);

            Rect r = new Rect(v[0], v[2] - v[0]);

            float xPos = Input.mousePosition.x - r.x;
            float yPos = Input.mousePosition.y - r.y;

            Debug.Log("The x position delta is: " + xPos);
            Debug.Log("The y position delta is: " + yPos);

            float xDelta = xPos / 170f;
            float yDelta = yPos / 170f;

            float xProcentage = xDelta / _currentMapSize;
            float yProcentage = yDelta / _currentMapSize;

            float xPosition = _worldBordersX.x + ((_worldBordersX.y - _worldBordersX.x) * xProcentage);
            float yPosition = _worldBordersY.x + ((_worldBordersY.y - _worldBordersY.x) * yProcentage);

            RaycastHit hit;
            if (Physics.Raycast(new Vector3(xPosition, 1500, yPosition), -Vector3.up, out hit))
            {
                Vector3 vec = hit.point;
                if (StaticTagFinder.UnitsManager.SelectedCharacter.transform.gameObject.GetComponent<MeshFilter>() !=
                         null)
                {
                    Bounds bounds = StaticTagFinder.UnitsManager.SelectedCharacter.transform.gameObject
                        .GetComponent<MeshFilter>().sharedMesh.bounds;
                    vec.y += bounds.extents.y;
                }
            } //end if
            SetMarkPosOnMap(_uiPlayerMapMark, StaticTagFinder.UnitsManager.SelectedCharacter.transform.position);
            SetAllMarksPositions();
        }
    }

    #endregion

}
