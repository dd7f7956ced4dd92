/*
 * Manages castle objects in the editor scene. The singleton is found lazily in the scene. It
 * clears palette-placed environment objects under a transform and loads a mod's environment
 * entries, either as editor objects or as prefabs under a fresh holder. It also spawns the demo
 * and preview prefab sets and wraps pile objects as scene data. LoadModData does nothing outside
 * the editor.
 */
using UnityEngine;
using System.Collections.Generic;

public class CastleObjectsController : MonoBehaviour
{
    public Transform CastleObjectsHolder
    {
        get; private set;
    }
    public GameObject[] ObjectsToSpawnInDemo;
    public GameObject[] ObjectsToSpawnInPreview;
    private bool _dictInitialized = false;
    private static CastleObjectsController _instance;
    public static CastleObjectsController Instance
    {
        get
        {
            // A scene search runs the first time, and again after the cached controller is
            // destroyed, because Unity's equality check reports destroyed objects as null.
            if (_instance == null)
            {
                _instance = FindObjectOfType<CastleObjectsController>();
            }
            return _instance;
        }
        set => _instance = value;
    }
    /// <summary>
    /// Collects descendants whose names match environment prefab names from the
    /// InteractiveObjectsDB resource and destroys them with DestroyImmediate, which also runs
    /// outside play mode. The warning reports how many were removed.
    /// </summary>
    public void DestroyAllPaletteObjects(Transform transform)
    {

        List<string> names = Resources.Load<IODatabase>("InteractiveObjectsDB").GetAllEnviPrefabNames();
        List<Transform> diggerChildren = SiegeModSaver.GetAllChilds(transform, names);
        // Targets are gathered first and destroyed in a second pass, so the child list is not
        // changed while it is walked.
        List<GameObject> toDestroy = new List<GameObject>();
        for (int i = 0; i < diggerChildren.Count; i++)
        {
            var gameObj = diggerChildren[i].gameObject;
            toDestroy.Add(gameObj);
        }
        for (int t = 0; t < toDestroy.Count; t++)
        {
            DestroyImmediate(toDestroy[t]);
        }
        Debug.LogWarningFormat("Destroyed {0} objects on \"{1}\". Click apply if you need to save this prefab.", toDestroy.Count, transform.gameObject.name);
    }
    /// <summary>
    /// Each call makes a new holder and replaces CastleObjectsHolder, leaving any earlier holder in
    /// the scene. With initEditorSpeakers true, entries go to the objects editor controller
    /// instead, and the new holder stays empty.
    /// </summary>
    public void LoadModData(ModData data, bool initEditorSpeakers = false)
    {

        var isEditor = SiegeEditorMainController.IsEditor;
        if (!isEditor || data == null || data.EnvironmentData == null)
        {
            return;
        }
        CastleObjectsHolder = new GameObject().transform;
        CastleObjectsHolder.name = "Loaded castle objects";
        EnviBaseData envData = null;
        for (int i = 0; i < data.EnvironmentData.Count; i++)
        {
            envData = data.EnvironmentData[i];
            if (initEditorSpeakers)
            {
                EditorSTF.MainController.ObjectsEditorController.AddNewEnvi(envData, false);
            }
            else
            {
                EnviLoader loader = StaticTagFinder.IODatabase.InstantiateEnviPrefab(envData, CastleObjectsHolder);
                loader.SetNodeActivator();
            }
        }
    }
    /// <summary>
    /// Instantiates each preview prefab once, unparented at the prefab's own position, and returns
    /// the instances in array order; InstantiateDemoObjects does the same for the demo set.
    /// </summary>
    public List<GameObject> InstantiatePreviewObjects()
    {
        var instantiated = new List<GameObject>();
        for (int i = 0; i < ObjectsToSpawnInPreview.Length; i++)
        {
            var preview = Instantiate(ObjectsToSpawnInPreview[i]);
            instantiated.Add(preview);
        }
        return instantiated;
    }
    public List<GameObject> InstantiateDemoObjects()
    {
        var instantiated = new List<GameObject>();
        for (int i = 0; i < ObjectsToSpawnInDemo.Length; i++)
        {
            var preview = Instantiate(ObjectsToSpawnInDemo[i]);
            instantiated.Add(preview);
        }
        return instantiated;
    }
    /// <summary>
    /// Only wraps the pile's GameObject and name; nothing is spawned or registered.
    /// </summary>
    public ObjectsSceneData AddPile(PileObject pileObject)
    {
        var scenedata = new ObjectsSceneData()
        {
            GO = pileObject.gameObject,
            Name = pileObject.name,
        };
        return scenedata;
    }
}
