/*
 * Runs one clickable entry in the level editor's object palette. An Init overload ties the entry
 * to one kind of source, sets its label and icon, and wires the button's click listeners. On
 * click, most kinds build a fresh data object, fill in the selected editor layer where the code
 * does so, and hand the data to the palette controller, which places it. Waypoint and search point
 * entries switch a placement mode on instead. SetHighlight shows selection by swapping sprites,
 * using sprite states that Start prepares.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class UiEditorObjectPaletteItem : MonoBehaviour
{
    public TextMeshProUGUI NameText;
    public string Name;
    public Image Icon;
    public Button Button;
    public Sprite DefaultSprite;
    public Sprite HighlightedDefaultSprite;
    public Sprite SelectedSprite;
    public Sprite HighlightedSelectedSprite;
    public Sprite DisabledSprite;
    public bool IsSelected { get; private set; }
    /// <summary>
    /// Set only by the waypoint and search point Init overloads and never cleared here, so a reused
    /// entry keeps the flag.
    /// </summary>
    public bool IsWaypoint { get; private set; }
    public bool IsSearchPoint { get; private set; }

    private PileObject _pilePrefab;
    private EnemyAi _enemyPrefab;
    private GameObject _enviPrefab;
    private CharacterBaseData _characterData;
    private TextEventTriggerData _textEventTriggerData;
    /// <summary>
    /// Palette that does the placing. The overloads that take a controller set it; the pile, small
    /// interactive and text event click handlers only read it, so they depend on an earlier Init,
    /// such as the IEditorPaletteObject overload, having set it.
    /// </summary>
    private UiEditorObjectPalette _controller;
    private SmallInteractiveEditorObject _smallInteractiveObject;
    private BuildingBaseData _buildingData;
    private SpriteState _defaultSpriteState;
    private SpriteState _selectedSpriteState;

    private const string _enviIconPrefix = "icon_envi_";
    private const string _prefixToCut = "prefab_wie_";

    private void Start()
    {
        // The two states share the pressed and disabled sprites and differ only in the hover
        // sprite. SetHighlight chooses between them, so it shows the intended hover look only
        // after Start has run.
        _defaultSpriteState = new SpriteState
        {
            highlightedSprite = HighlightedDefaultSprite,
            pressedSprite = SelectedSprite,
            disabledSprite = DisabledSprite
        };
        _selectedSpriteState = new SpriteState
        {
            highlightedSprite = HighlightedSelectedSprite,
            pressedSprite = SelectedSprite,
            disabledSprite = DisabledSprite
        };
    }

    //ExpeditionTrigger
    public void Init(ExpeditionTrigger textEventObject)
    {
        // Listeners are cleared first so that a re-initialised entry does not stack handlers from
        // an earlier Init.
        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(() => { TryToAddTextEventTriggerOrButton(textEventObject); });
    }

    private void TryToAddTextEventTriggerOrButton(ExpeditionTrigger textEventObject)
    {
        // Builds a trigger with the selected layer, the Id of the first existing text event (left
        // at its default when there are none) and the prefab's local scale. It is active at start,
        // is not triggered by anything else, and goes to the controller.
        TextEventTriggerData data = new TextEventTriggerData();
        data.LayerMask = EditorSTF.LayerEditorController.SelectedLayer;
        if (EditorSTF.ModData.TextEventsData.Count > 0)
        {
            data.Id = EditorSTF.ModData.TextEventsData[0].Id;
        }
        data.IsTrigger = textEventObject.IsTrigger;
        data.Scale = textEventObject.transform.localScale.ToSiegeVector3();
        data.IsTriggeredBySomething = false;
        data.ActivateAtStart = true;

        _controller.TryToAddTextEventTrigger(data);
    }

    //CharacterBaseData
    public void Init(CharacterBaseData characterBaseData, UiEditorObjectPalette controller)
    {
        _characterData = characterBaseData;
        _controller = controller;
        Name = LanguageManager.Translate(characterBaseData.Name);
        NameText.text = Name;
        Button.onClick.RemoveAllListeners();
        // The lambda reads _characterData at click time, so a later Init with other data changes
        // what this button places.
        Button.onClick.AddListener(() => { _controller.TryToPlaceNPC(_characterData, true); });
        Icon.sprite = StaticTagFinder.IODatabase.NoIconSprite;
    }

    //PilePrefab
    public void Init(PileObject pilePrefab)
    {
        _pilePrefab = pilePrefab;
        Button.onClick.RemoveAllListeners();
        // Listeners run in the order they were added: the pile build request goes out before this
        // entry is marked selected. The building overload uses the reverse order.
        Button.onClick.AddListener(TryToBuildPile);
        Button.onClick.AddListener(() => { _controller.SelectPaletteObjectItem(this); });
        Icon.sprite = pilePrefab.Data.EditorIcon;
    }

    private void TryToBuildPile()
    {
        PileBaseData data = new PileBaseData(_pilePrefab, false);
        _controller.TryToBuildPile(data, true);
    }

    //EnemyPrefab
    public void Init(EnemyAi enemyPrefab, UiEditorObjectPalette controller)
    {
        _enemyPrefab = enemyPrefab;
        _controller = controller;
        Name = _enemyPrefab.name;
        NameText.text = Name;
        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(TryToAddEnemy);
        Button.onClick.AddListener(() => { _controller.SelectPaletteObjectItem(this); });
        Icon.sprite = enemyPrefab.EditorIcon;
        // Exact match on the prefab's object name. Only that enemy gets a tooltip, with
        // translation-tag handling turned off.
        if (Name == "Enemy Patrol Fight")
        {
            var textTooltip = gameObject.AddComponent<UiTextTooltip>();
            textTooltip.IsTooltipTranslationTag = false;
            textTooltip.TooltipTranslationTag = "Standard Ismirian Enemy Patrol";
        }
    }

    private void TryToAddEnemy()
    {
        // A new data object on each click, so separate placements never share one.
        EnemyBaseData data = new EnemyBaseData(_enemyPrefab);
        _controller.TryToAddEnemy(data);
    }

    //Search Point Prefab
    public void Init(GameObject searchPointPrefab, UiEditorObjectPalette controller)
    {
        IsSearchPoint = true;
        _controller = controller;
        Name = "Search point";
        NameText.text = Name;
        // Unlike most overloads, this one adds its listener without clearing existing ones.
        Button.onClick.AddListener(SetAddSearchPointModeOn);
        Icon.sprite = StaticTagFinder.IODatabase.NoIconSprite;
    }

    //Waypoint Prefab
    public void Init(EnemyWaypoint waypointPrefab, UiEditorObjectPalette controller)
    {
        IsWaypoint = true;
        _controller = controller;
        Name = "Waypoint";
        NameText.text = Name;
        Button.onClick.AddListener(SetAddWaypointModeOn);
        Icon.sprite = StaticTagFinder.IODatabase.NoIconSprite;
    }

    private void SetAddWaypointModeOn()
    {
        // Turns the mode on in the waypoints controller, then has the palette refresh its
        // selections for the mode change. SetAddSearchPointModeOn repeats these steps for search
        // points.
        EditorSTF.WaypointsEditorController.IsAddWaypointsModeOn = true;
        _controller.RefreshSelectionsOnWaypointOrSearchpointModeChanged();
    }

    private void SetAddSearchPointModeOn()
    {
        EditorSTF.WaypointsEditorController.IsAddSearchPointsModeOn = true;
        _controller.RefreshSelectionsOnWaypointOrSearchpointModeChanged();
    }

    public void Init(string modelPath, UiBuildingModelSelectWindow controller)
    {
        // The label is the raw model path. When no icon exists for the path, the icon and click
        // listeners are left as they were.
        Sprite spriteForModel = StaticTagFinder.IODatabase.GetModelIconForPath(modelPath);
        Name = modelPath;
        NameText.text = modelPath;
        if (spriteForModel != null)
        {
            Icon.sprite = spriteForModel;
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(() => { controller.SelectBuildingModel(modelPath); });
        }
    }

    //SmallInteractiveEditorObject
    public void Init(SmallInteractiveEditorObject smallInteractive)
    {
        _smallInteractiveObject = smallInteractive;
        Button.onClick.RemoveAllListeners();

        InteractiveBaseData data;
        if (smallInteractive.InteractivePrefab is BurnCorpseObject)
        {
            data = new CorpsePileData(_smallInteractiveObject);
        }
        else if (smallInteractive.InteractivePrefab is DemolishObject)
        {
            data = new DemolishBaseData(_smallInteractiveObject);
        }
        else if (smallInteractive.InteractivePrefab is Hangman)
        {
            data = new HangmanData(_smallInteractiveObject);
        }
        else if (smallInteractive.InteractivePrefab is BastionBox)
        {
            data = new BastionBoxData(_smallInteractiveObject);
        }
        else if (smallInteractive.InteractivePrefab is VegetableObject)
        {
            data = new VegetableData(_smallInteractiveObject);
        }
        else if (smallInteractive.InteractivePrefab is ScavengeSpawner)
        {
            data = new ScavengeSpawnerData(_smallInteractiveObject);
        }
        else if (smallInteractive.InteractivePrefab is DestinationObject)
        {
            data = new DestinationObjectData(_smallInteractiveObject);
        }
        else if (smallInteractive.InteractivePrefab is ChangeItemObject)
        {
            data = new ChangeItemObjectData(_smallInteractiveObject);
        }
        else 
        {
            data = new InteractiveBaseData(_smallInteractiveObject);
        }

        // Selection is marked after the add request, the same order as for piles.
        Button.onClick.AddListener(AddSmallInteractive);
        Button.onClick.AddListener(() => { _controller.SelectPaletteObjectItem(this); });
    }

    public void Init(IEditorPaletteObject editorPaletteObject, UiEditorObjectPalette controller)
    {
        _controller = controller;
        Name = editorPaletteObject.LabelName;
        NameText.text = Name;
        Icon.sprite = StaticTagFinder.IODatabase.GetIconForPath(editorPaletteObject.IconPath, false);
        // Piles are picked by Category before any type check, so a pile entry never reaches the
        // small interactive branch. The delegated overloads reset the listeners, and the pile
        // overload replaces the icon set above with the pile data's editor icon.
        if (editorPaletteObject.Category == SmallInteractivePaletteType.Piles)
        {
            Init(editorPaletteObject.InteractiveObjectPrefab as PileObject);
        }
        else if (editorPaletteObject is SmallInteractiveEditorObject)
        {
            Init(editorPaletteObject as SmallInteractiveEditorObject);
        }
        else if (editorPaletteObject as ExpeditionTrigger != null)
        {
            Init(editorPaletteObject as ExpeditionTrigger);
        }
    }

    private void AddSmallInteractive()
    {
        InteractiveBaseData data;
        // The first matching 'is' test wins, so the order matters if one tested type derives from
        // another. Any other prefab gets a plain InteractiveBaseData.
        if (_smallInteractiveObject.InteractivePrefab is BurnCorpseObject)
        {
            data = new CorpsePileData(_smallInteractiveObject);
        }
        else if (_smallInteractiveObject.InteractivePrefab is DemolishObject)
        {
            data = new DemolishBaseData(_smallInteractiveObject);
        }
        else if (_smallInteractiveObject.InteractivePrefab is Hangman)
        {
            data = new HangmanData(_smallInteractiveObject);
        }
        else if (_smallInteractiveObject.InteractivePrefab is BastionBox)
        {
            data = new BastionBoxData(_smallInteractiveObject);
        }
        else if (_smallInteractiveObject.InteractivePrefab is VegetableObject)
        {
            data = new VegetableData(_smallInteractiveObject);
        }
        else if (_smallInteractiveObject.InteractivePrefab is ScavengeSpawner)
        {
            data = new ScavengeSpawnerData(_smallInteractiveObject);
        }
        else if (_smallInteractiveObject.InteractivePrefab is DestinationObject)
        {
            data = new DestinationObjectData(_smallInteractiveObject);
        }
        else if (_smallInteractiveObject.InteractivePrefab is ChangeItemObject)
        {
            data = new ChangeItemObjectData(_smallInteractiveObject);
        }
        else
        {
            data = new InteractiveBaseData(_smallInteractiveObject);
        }
        data.LayerMask = EditorSTF.LayerEditorController.SelectedLayer;
        _controller.TryAddSmallInteractive(data);
    }
    //BuildingBaseData
    public void Init(BuildingBaseData buildingData, UiEditorObjectPalette controller)
    {
        _controller = controller;
        _buildingData = buildingData;

        Name = _buildingData.GetTranslatedNameWithTier();
        NameText.text = Name;

        Icon.sprite = StaticTagFinder.IODatabase.GetModelIconForPath(_buildingData.BuildModelPath);

        Button.onClick.RemoveAllListeners();
        // Here selection is marked before the building is added, the reverse of the pile and enemy
        // order.
        Button.onClick.AddListener(() => { _controller.SelectPaletteObjectItem(this); });
        Button.onClick.AddListener(AddBuilding);
    }
    private void AddBuilding()
    {
        InteractiveBaseData data = new InteractiveBaseData();
        data.Id = _buildingData.Id;
        data.LayerMask = EditorSTF.LayerEditorController.SelectedLayer;

        // Scale is copied from the loaded building model whose Path equals the building's model
        // path, and falls back to 1,1,1 when none matches. Only Id, layer and scale are filled in
        // before the controller receives both the building data and this placement data.
        BuildingModel model = StaticTagFinder.IODatabase.BuildingModels.Find(x => x.Path == _buildingData.BuildModelPath);
        if(model != null)
        {
            data.Scale = model.transform.localScale.ToSiegeVector3();
        }
        else
        {
            data.Scale = new SiegeVector3(1.0f, 1.0f, 1.0f);
        }

        _controller.TryAddBuilding(_buildingData, data, true);
    }

    public void InitAssignedNPCToWaypoint(EnemyObjectSpeaker enemySpeaker)
    {
        // Turns the entry into a link to an enemy assigned to a waypoint: a click asks the
        // waypoints controller to go to that enemy. The label text is left unchanged.
        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(() => { EditorSTF.WaypointsEditorController.GoToNPC(enemySpeaker); });
        Icon.sprite = enemySpeaker.Enemy.EditorIcon;
    }

    public void SetHighlight(bool state)
    {
        IsSelected = state;
        // Sets both the resting sprite and the sprite state. Selected uses SelectedSprite at rest
        // and HighlightedSelectedSprite on hover; unselected uses DefaultSprite and
        // HighlightedDefaultSprite.
        Button.spriteState = state ? _selectedSpriteState : _defaultSpriteState;
        Button.image.sprite = state ? SelectedSprite : DefaultSprite;
    }

    public void SetInteractable(bool state)
    {
        Button.interactable = state;
    }
}
