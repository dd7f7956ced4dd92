/*
 * Holds the map logic shared by map windows. It reads world borders and map sizes from
 * OtherConstants, converts world X and Z linearly into map coordinates, and handles
 * scavenge-spawner selection. InitScavengeSpawnersMapMarks rebuilds one mark per spawner from the
 * scavenge manager, places each with WorldPosToMapPos and then selects a default.
 * SelectScavengeSpawn keeps _selectedScavengeSpawn and every mark's highlight in step. The window
 * hooks and SetLayerIndexForMapMark do nothing here, leaving them to derived classes.
 */
using System.Collections.Generic;
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.UI;

public class UiMapBase : UiBaseWindow
{
    protected GameObject _startScavengeLayerHolder;

    public UiScavengeMapMark UiScavengeMapMarkPrefab;

    protected UiScavengeMapMark _selectedScavengeSpawn;

    protected List<UiScavengeMapMark> _uiScavengeMapMarks = new List<UiScavengeMapMark>();

    protected Vector2 _worldBordersX
    {
        get
        {
            return  OtherConstants.MapWorldBordersX;
        }
    }

    protected Vector2 _worldBordersY
    {
        get
        {
            return OtherConstants.MapWorldBordersY;
        }
    }


    protected int _zoomedSize
    {
        get
        {
            return OtherConstants.ZoomedMapSize;
        }
    }

    protected int _defaultSize
    {
        get
        {
            return OtherConstants.DefaultMapSize;
        }
    }

    /// <summary>
    /// Defaults to the unzoomed size. Derived classes override it, and every position from
    /// WorldPosToMapPos scales with it.
    /// </summary>
    protected virtual int _currentMapSize
    {
        get
        {
            return _defaultSize;

        }
    }


    protected override void OpenThisWindow(Character Character)
    {
      
    }

    protected override void CloseThisWindow(Character character)
    {
        
    }

    protected override void RefreshThisWindow()
    {

    }

    /// <summary>
    /// Destroys marks from a previous call before building new ones, so repeated calls never stack
    /// duplicates. The default pick then goes through SelectScavengeSpawn.
    /// </summary>
    protected void InitScavengeSpawnersMapMarks(RectTransform holder)
    {
        List<ScavengeSpawner> scavengersSpawners = StaticTagFinder.ScavengeManager.GetScavengeSpawners();

        for (int i = 0; i < _uiScavengeMapMarks.Count; i++)
        {
            Destroy(_uiScavengeMapMarks[i].gameObject);
        }

        _uiScavengeMapMarks.Clear();
        for (int i = 0; i < scavengersSpawners.Count; i++)
        {
            ScavengeSpawner spawner = scavengersSpawners[i];
            UiScavengeMapMark mapMark = Instantiate(UiScavengeMapMarkPrefab, holder);
            mapMark.Init(spawner, this);
            mapMark.SetDefaultIconAndBackground();
            mapMark.Highlight.SetActive(false);
            SetMarkPosOnMap(mapMark, mapMark.MapMarkObject.GetPostion());
            _uiScavengeMapMarks.Add(mapMark);
        }

        SelectScavengeSpawn(GetDefaultScavengeSpawnPoint());
    }

    /// <summary>
    /// A null or blocked spawner leaves the selection and highlights unchanged. For an unblocked
    /// spawner, all highlights are cleared first, and only an active one becomes the selection,
    /// with its highlight on and the other marks refreshed. An unblocked but inactive spawner
    /// therefore leaves nothing highlighted while the previous selection stays stored.
    /// </summary>
    public virtual void SelectScavengeSpawn(UiScavengeMapMark uiScavengeMapMark)
    {
        if (uiScavengeMapMark == null)
            return;

        ScavengeSpawner sp = uiScavengeMapMark.MapMarkObject as ScavengeSpawner;

        if (sp.IsBlockedOrIsPtakiAndPtakiBlocked)
            return;

        for (int i = 0; i < _uiScavengeMapMarks.Count; i++)
        {
            _uiScavengeMapMarks[i].Highlight.SetActive(false);
        }
       
        if (sp.IsActive)
        {
            _selectedScavengeSpawn = uiScavengeMapMark;
            for (int i = 0; i < _uiScavengeMapMarks.Count; i++)
            {
               _uiScavengeMapMarks[i].SetSelectedMapMarkData();
                if (_uiScavengeMapMarks[i] == _selectedScavengeSpawn)
                {
                    _uiScavengeMapMarks[i].SetSelectedMapMarkData();
                    _uiScavengeMapMarks[i].Highlight.SetActive(true);
                }
                else
                {
                    _uiScavengeMapMarks[i].RefreshIconAndTooltip();
                }
            }
        }
    }

    protected virtual UiScavengeMapMark GetDefaultScavengeSpawnPoint()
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

    protected void SetMarkPosOnMap(Image image, Vector3 worldPos)
    {
        Vector2 mapMarkPos = WorldPosToMapPos(worldPos);

        image.rectTransform.anchoredPosition = mapMarkPos;
    }
    protected void SetMarkPosOnMap(UiMapMark uiMapMark, Vector3 worldPos)
    {
        Vector2 mapMarkPos = WorldPosToMapPos(worldPos);

        uiMapMark.RectTransform.anchoredPosition = mapMarkPos;
    }

    /// <summary>
    /// Maps the border ranges linearly onto 0 to size, with world Z feeding map Y. For example, X
    /// borders of (-500, 500), x = 250 and size 1000 give (250 + 500) / 1000 = 0.75, so 750.
    /// Positions outside the borders give values below zero or above the size, and equal border
    /// ends would divide by zero.
    /// </summary>
    protected Vector2 WorldPosToMapPos(Vector3 worldPos)
    {
        float worldPosXRatio = (worldPos.x - _worldBordersX.x) /
                               (_worldBordersX.y - _worldBordersX.x);
        float worldPosYRatio = (worldPos.z - _worldBordersY.x) /
                               (_worldBordersY.y - _worldBordersY.x);
        float xPosMap = _currentMapSize * worldPosXRatio;
        float yPosMap = _currentMapSize * worldPosYRatio;

        return new Vector2(xPosMap, yPosMap);
    }

    public virtual void SetLayerIndexForMapMark(UiMapMark uiMapMark, int layerIndex)
    {
        
    }
}
