/*
 * A map icon that shows one mark source and swaps between default and highlighted sprites while
 * the pointer is over it. It is set up either from a live IMapMark or from saved
 * ScavengeSpawnerData. Both paths keep a MapMarkData, resolve four sprites through IODatabase in
 * SetIcons and set the tooltip tag. The controller passed to Init is called back by SetLayerIndex
 * to reparent the mark.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiMapMark : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public IMapMark MapMarkObject { get; private set; }
    public ScavengeSpawnerData ScavengeSpawnerData { get; private set; }

    public bool IsMainSceneMapMark { get; private set; }

    public int LayerIndex { get; private set; }

    public RectTransform RectTransform;
    public Image IconImage;
    public Image BackgroundImage;
    public UiTextTooltip UiTextTooltip;

    protected MapMarkData _markData;

    private Sprite _defaulltIcon;
    private Sprite _highlightedIcon;

    private Sprite _defaultBackground;
    private Sprite _highlightedBackground;
    protected UiMapBase _controller;

    public void Init(IMapMark mapMarkObject, UiMapBase controller)
    {
        MapMarkObject = mapMarkObject;
        _markData = mapMarkObject.GetMapMarkData();
        this._controller = controller;

        if (_markData != null)
        {
            SetIcons();
            UiTextTooltip.TooltipTranslationTag = _markData.Text;
        }
    }

    /// <summary>
    /// Marks built this way have no MapMarkObject, so RefreshIconAndTooltip keeps the first entry
    /// of MapMarks rather than re-querying. With an empty list, _markData stays unset, an error is
    /// logged, and the icons and tooltip are not set.
    /// </summary>
    public void Init(ScavengeSpawnerData spawnerData, UiMapBase controller)
    {
        IsMainSceneMapMark = true;
        ScavengeSpawnerData = spawnerData;
        if (ScavengeSpawnerData.MapMarks.Count > 0)
        {
            _markData = ScavengeSpawnerData.MapMarks[0];
        }
        else
        {
            Debug.LogErrorFormat("Scavenge spawner {0} doesn't have any map mark", spawnerData.ObjectID);
        }

        this._controller = controller;

        if (_markData != null)
        {
            SetIcons();
            UiTextTooltip.TooltipTranslationTag = _markData.Text;
        }
    }

    /// <summary>
    /// Reparenting is left to the controller. The base controller ignores it, while UiMap moves the
    /// mark to the matching layer.
    /// </summary>
    public void SetLayerIndex(int index)
    {
        this.LayerIndex = index;
        _controller.SetLayerIndexForMapMark(this, LayerIndex);
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        SetHighlightedIconAndBackground();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        SetDefaultIconAndBackground();
    }

    public void SetDefaultIconAndBackground()
    {
        IconImage.sprite = _defaulltIcon;
        BackgroundImage.sprite = _defaultBackground;
    }

    public void SetHighlightedIconAndBackground()
    {
        IconImage.sprite = _highlightedIcon;
        BackgroundImage.sprite = _highlightedBackground;
    }

    public void SetActiveState(bool state)
    {
        this.gameObject.SetActive(state);
    }

    /// <summary>
    /// Re-reads data from the live object when there is one, then rebuilds the sprites and resets
    /// the mark to its default look, which also drops any hover state.
    /// </summary>
    public virtual void RefreshIconAndTooltip()
    {
        if (MapMarkObject != null)
        {
            _markData = MapMarkObject.GetMapMarkData();
        }

        SetIcons();

        if (_markData != null)
        {
            UiTextTooltip.TooltipTranslationTag = _markData.Text;
        }
    }

    public virtual void SetRotation(float desiredRotation)
    {
        RectTransform.localEulerAngles = new Vector3(0, 0, desiredRotation);


    }
    /// <summary>
    /// The highlighted background path is derived from the background path rather than stored.
    /// Whatever the data, the mark ends on the default sprites, which keep their previous values
    /// when _markData is null.
    /// </summary>
    protected void SetIcons()
    {
        if (_markData != null)
        {
            _defaulltIcon = StaticTagFinder.IODatabase.GetIconForPath(_markData.IconPaths.IconDefaultPath, false);
            _highlightedIcon = StaticTagFinder.IODatabase.GetIconForPath(_markData.IconPaths.IconHighlightedPath, false);

            _defaultBackground = StaticTagFinder.IODatabase.GetIconForPath(_markData.IconPaths.BackgroundPath, false);

            string highlightedBackground =
                StaticTagFinder.IODatabase.GetHighlightedIconPath(_markData.IconPaths.BackgroundPath);

            _highlightedBackground = StaticTagFinder.IODatabase.GetIconForPath(highlightedBackground, false);
        }
        SetDefaultIconAndBackground();
    }
}
