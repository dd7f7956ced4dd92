/*
 * Builds the load window's list of saved sessions. Init refreshes the file manager's session
 * paths, destroys the old rows, spawns one UiSingleSavedItem per session folder that has files,
 * and orders the rows by save date. Rows report removals through OnSaveRemove, and the save
 * system's removal event calls SessionRemoved. Both paths rebuild the list, and SessionRemoved
 * also restores the scroll position. Once built, the list is reused unless a rebuild is forced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrineRel;
using Siege;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiLoadGameWindow : UiBaseWindow
{
    public TextMeshProUGUI SavesListHeaderText;
    public GameObject Window;

    public event Action OnLoadGameWindowClosed;

    public static event Action OnSessionRemoved;

    public UiSingleSavedItem UiSingleSavedItemPrefab;
    public GameObject SavedGamesHolder;

    public Scrollbar Scroll;

    private SaveGameSystemFileManager _fileManagerRef;
    /// <summary>
    /// Rows spawned under SavedGamesHolder; Init destroys and clears them before spawning new ones.
    /// </summary>
    private List<UiSingleSavedItem> _singleSessionList = new List<UiSingleSavedItem>();
    /// <summary>
    /// Set after the first build; after that, Init does nothing unless forceInit is passed.
    /// </summary>
    private bool _initialized;

    public void Close()
    {
        CloseWindow(null, true);
    }

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so removals are handled even while the
        // window is hidden.
        StaticTagFinder.SaveGameSystem.OnSaveRemoved += SessionRemoved;
    }

    private void OnDestroy()
    {
        StaticTagFinder.SaveGameSystem.OnSaveRemoved -= SessionRemoved;
    }

    private void SessionRemoved()
    {
        // The scroll value is captured before the rebuild so it can be restored after the new rows
        // exist.
        CacheAndInvokeLastScrollPosition();
        // force reinit
        Init(true);
        if (OnSessionRemoved != null)
        {
            OnSessionRemoved();
        }
    }

    private void Init(bool forceInit = false)
    {
        if (!_initialized || forceInit)
        {
            _fileManagerRef = StaticTagFinder.SaveGameSystem.FileManager;
            _fileManagerRef.UpdateAllGameSessionPaths(true);
            for (int i = 0; i < _singleSessionList.Count; i++)
            {
                if (_singleSessionList[i] != null)
                {
                    Destroy(_singleSessionList[i].gameObject);
                }
            }
            _singleSessionList.Clear();
            List<UiSingleSavedItem> toSort = new List<UiSingleSavedItem>();
            // Each key is a session folder and each value holds its save files; folders without
            // files get no row.
            foreach (KeyValuePair<string, string[]> pair in _fileManagerRef.SavePaths)
            {
                if (pair.Value.Length > 0)
                {
                    UiSingleSavedItem spawned = Instantiate(UiSingleSavedItemPrefab, SavedGamesHolder.transform);
                    string lastPath = null;
                    string lastFirstPath = null;
                    List<PairStruct<int, string>> days = new List<PairStruct<int, string>>();
                    // Only files whose name parses as an integer count as days. For example, days
                    // 3, 10 and 7 sort to 3, 7, 10, and lastPath is the day-10 file; with no
                    // numeric names it stays null.
                    for (int i = 0; i < pair.Value.Length; i++)
                    {
                        string fileName = Path.GetFileNameWithoutExtension(pair.Value[i]);
                        int day;
                        if (int.TryParse(fileName, out day))
                        {
                            days.Add(new PairStruct<int, string>(day, pair.Value[i]));
                        }
                    }
                    days = days.OrderBy(o => o.First).ToList();
                    if (days.Count > 0)
                    {
                        lastPath = days[days.Count - 1].Second;
                        if (days.Count > 1)
                        {
                            lastFirstPath = days[days.Count - 2].Second;
                        }
                    }
                    
                    ConsistentDataSaveGameRow data = null;
                    // A save that cannot be read is logged and passed on as null, so its row shows
                    // the corrupted state and the rest of the list still builds.
                    try
                    {
                        data = StaticTagFinder.SaveGameSystem.GetConsistantData(lastPath);
                        Debug.Log(data.ToString());
                    }
                    catch (Exception ex)
                    {
                        Debug.LogErrorFormat("Save corrupted. Path: {0}, Exeption: {1}", pair.Key, ex.ToString());
                        data = null;
                    }

                    spawned.Init(data, pair.Key, OnSaveRemove);
                    spawned.gameObject.SetActive(true);
                    _singleSessionList.Add(spawned);
                    if (data != null && spawned.ConsistentDataSaveGameRow != null)
                    {
                        toSort.Add(spawned);
                    }
                }
            }
            // Sorting ascending and moving each row to the front in turn puts the newest row on
            // top. Dates A<B<C end as C, B, A, and rows without data follow in spawn order.
            var toSortNew = toSort.OrderBy(o => o.ConsistentDataSaveGameRow.Date).ToList();
            for (int i = 0; i < toSortNew.Count; i++)
            {
                toSortNew[i].transform.SetAsFirstSibling();
            }
            _initialized = true;
        }
    }

    private void OnSaveRemove(bool forceInit = false)
    {
        // Rows call this after deleting a session: the window closes when no sessions remain and
        // rebuilds otherwise.
        if (_fileManagerRef.SavePaths.Count == 0)
        {
            Close();
        }
        else
        {
            Init(forceInit);
        }
    }

    public void Open()
    {
        OpenWindow(null);
    }

    public void CacheAndInvokeLastScrollPosition()
    {
        StartCoroutine(ResetScrollrectAfterFrame());
    }
    /// <summary>
    /// Destroy removes the old rows only at the end of the frame, so the value is restored two
    /// frames later, on the rebuilt list.
    /// </summary>
    private IEnumerator ResetScrollrectAfterFrame()
    {
        float val = Scroll.value;
        yield return null;
        yield return null;
        Scroll.value = val;
    }

    protected override void CloseThisWindow(Character character)
    {
        Window.SetActive(false);
        if (OnLoadGameWindowClosed != null)
        {
            OnLoadGameWindowClosed();
        }
    }

    protected override void OpenThisWindow(Character Character)
    {
        // Opening in SiegeMainScene forces a rebuild; in other scenes an existing list is reused.
        Init(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "SiegeMainScene");
        Window.SetActive(true);
    }

    protected override void RefreshThisWindow()
    {
    }
}
