using System.Collections;
using System.Threading;
using UnityEngine;

[ExecuteInEditMode]
public class FowManager : MonoBehaviour
{
    public FowGrid MainGrid;
    Coroutine occlusionCoroutine;
    public bool FowColorBlur = false;


    public bool FowDisableRangeFeather = false;
    //flags
    public static bool ShowMoveGizmos = true;
    public static bool ShowDebug = false;
    public static bool ShowOccluderLines = false;
    public static bool IssueRepaintNextFrame = false;
    public static float DebugYPos = 0;


    public static Color PointColor = new Color(0.15f, 0.65f, 1, 1);
    public static Color PointColorBright = new Color(0.8f, 2.25f, 2.5f, 1);


    Thread _occlusionThread;

    //check if the FowManager is initialized
    [System.NonSerialized] public bool IsInitialized = false;

    #region SharedResources
    //Shader property ids used to pass the fow data to the gpu
    static public readonly int _FowMainMask = Shader.PropertyToID("_FOWMainMask");
    static public readonly int _FowColor = Shader.PropertyToID("_FOWColor");
    static public readonly int _FowDesaturation = Shader.PropertyToID("_FOWDesaturation");
    static public readonly int _FowOffsetScale = Shader.PropertyToID("_FOWOffsetScale");
    static public readonly int _FowTargets = Shader.PropertyToID("_FOWTargets");
    #endregion

    public bool IssueResetGrid = false;
    bool _repaintNextFrame = false;

    public static FowManager Instance;
    public int DebugGridWidth = 50;
    //Settings variables
    //These parse directly to the static grid object variables
    public Color FowColor = new Color(0, 0, 0, 0.95f);
    public float FowDesaturation = 1f;
    public bool MultiThreaded = true;
    public Vector2 FowWorldOffset = new Vector2(10000, -10000);
    public float FowWorldScale = 0.00025f;
    public float ChunkGlobalSize = 11.71875f;
    public bool FowBlur = true;

    public bool FowVisualActive = true;
    public int FowMaskResolution = 128; //Resolution of the occlusion mask
    public float FowColorBlurSize = 2;

    public void RestartManager()
    {
        if (occlusionCoroutine != null)
        {
            StopCoroutine(occlusionCoroutine);
            occlusionCoroutine = null;
        }
        //Compute the grid properties and rebuild the grid
        ResetGrid();
        IsInitialized = true;
    }

    private void OnEnable()
    {
        if (!IsInitialized)
        {
            //We reset if the manager is not initialized
            RestartManager();
        }

        Instance = this;
    }

    private void OnDisable()
    {
        Instance = null;
        if (occlusionCoroutine != null)
        {
            StopCoroutine(occlusionCoroutine);
            occlusionCoroutine = null;
        }
        Debug.Log("OnDisable manager");
    }

    public void Update()
    {
        if (FowVisualActive)
        {
            UpdateFowColors();

            //Send the grid data (offset, scale and targets) to the shader
            Shader.SetGlobalVector(_FowOffsetScale, new Vector3(Grid.WorldOffset.x, Grid.WorldOffset.y, Grid.WorldScale));
            Shader.SetGlobalVectorArray(_FowTargets, MainGrid.GetTargetsArray());
        }


        if(occlusionCoroutine == null)
            occlusionCoroutine = StartCoroutine(CalculateOcclusion());

        if (IssueResetGrid)
        {
            ResetGrid();
            IssueResetGrid = false;
            Update();
        }
    }

    void HierarchyChanged()
    {
        EditorSceneViewRepaint(this);
    }

    public static void EditorSceneViewRepaint(UnityEngine.Object obj)
    {
#if UNITY_EDITOR
        UnityEditor.EditorWindow view = UnityEditor.EditorWindow.GetWindow<UnityEditor.SceneView>();
        if (view != null)
        {
            IssueRepaintNextFrame = true;
            view.Repaint();
        }
        UnityEditor.EditorUtility.SetDirty(obj);
#endif
    }

    //Set the mask texture and rebuild the grid
    public void SwapMasks(Texture2D maskTexture)
    {
        MainGrid.ActualMaskTexture = maskTexture;
        ResetGrid();
    }

    //This resets the size and updates the mask texture
    public void ResetGrid()
    {
        Grid.Resolution = FowMaskResolution;
        Grid.WorldOffset = FowWorldOffset;

        Grid.WorldScale = FowWorldScale;
        Grid.ChunkGlobalSize = ChunkGlobalSize;

        Grid.MaxCellId = Grid.Resolution * Grid.Resolution * 4;

        var occluders = GameObject.FindObjectsOfType<FowOccluder>();
        for (var i = 0; i < occluders.Length; i++)
        {
            occluders[i].RemoveLinesFromGrid();
            occluders[i].OccupiedCellsInGrid.Clear();
        }

        MainGrid = new FowGrid(FowMaskResolution, FowWorldScale, FowWorldOffset, (MainGrid == null) ? null : MainGrid.ActualMaskTexture, (MainGrid == null) ? null : MainGrid.FowTargets);

        //Map occluders
        for (var i = 0; i < occluders.Length; i++)
        {
            occluders[i].RecomputeOcclusion();
        }
        EditorSceneViewRepaint(this);
    }

    public bool AddTarget(FowTarget target)
    {
        if (MainGrid != null)
        {
            for (var i = 0; i < MainGrid.FowTargets.Length; i++)
            {
                if (MainGrid.FowTargets[i] == target)
                {
                    return false;
                }
            }

            for (var i = 0; i < MainGrid.FowTargets.Length; i++)
            {
                if (MainGrid.FowTargets[i] == null)
                {
                    MainGrid.FowTargets[i] = target;
                    return true;
                }
            }
        }
        return false;
    }

    public bool RemoveTarget(FowTarget target)
    {
        if (target == null)
        {
            return false;
        }

        if (MainGrid != null)
        {
            for (var i = 0; i < MainGrid.FowTargets.Length; i++)
            {
                if (MainGrid.FowTargets[i] == target)
                {
                    MainGrid.FowTargets[i] = null;
                    return true;
                }
            }

            CheckForEmptyTargets();
        }
        return false;
    }

    private void OnDrawGizmos()
    {
        if (!ShowDebug)
        {
            return;
        }

        //Gizmos to visualize the occlusion grid
        Color lineColor = new Color(1f, 1f, 1f, 0.2f);
        Gizmos.color = lineColor;

        Vector3 v0 = new Vector3();
        Vector3 v1 = new Vector3();
        v0.y = v1.y = FowManager.DebugYPos;
        for (int i = 0; i <= FowMaskResolution; i++)
        {
            v0.x = i * Grid.ChunkGlobalSize - FowWorldOffset.x;
            v1.x = v0.x;
            v0.z = FowMaskResolution * Grid.ChunkGlobalSize - FowWorldOffset.y;
            v1.z = Grid.ChunkGlobalSize - FowWorldOffset.y;
            Gizmos.DrawLine(v0, v1);
        }

        for (int i = 0; i <= FowMaskResolution; i++)
        {
            v0.z = i * Grid.ChunkGlobalSize - FowWorldOffset.y;
            v1.z = v0.z;
            v0.x = FowMaskResolution * Grid.ChunkGlobalSize - FowWorldOffset.x;
            v1.x = Grid.ChunkGlobalSize - FowWorldOffset.x;
            Gizmos.DrawLine(v0, v1);
        }
    }

    void OcclusionThread()
    {
        //Color buffer to denote occlusion is cleared
        MainGrid.ClearMaskColors1DTempBuffer();

        for (int i = 0; i < MainGrid.FowTargets.Length; i++)
        {
            if (MainGrid.FowTargets[i] != null)
            {
                MainGrid.FowTargets[i].UpdateFow();
            }
        }
    }

    IEnumerator CalculateOcclusion()
    {
        //Force animation calculations (we need 3 frames sometimes)
        yield return null;
        yield return null;
        yield return null;

        MainGrid.UpdateTargets();
        OcclusionThread();
        MainGrid.SetApplyMainMask(FowVisualActive);
        occlusionCoroutine = null;
    }

    public void CheckForEmptyTargets()
    {
        for (var i = 0; i < MainGrid.FowTargets.Length; i++)
        {
            if (MainGrid.FowTargets[i] != null)
            {
                return;
            }
        }
        //If no target is found, color with the unknown color (same as occluder)
        MainGrid.ClearMaskColors1DTempBuffer();
    }

    //This allows us to update color and desaturation
    public void UpdateFowColors()
    {
        //This keeps shader code from ever needing to transform colors
        Color col = FowColor;
        col.r = Mathf.Pow(col.r, 2.2f);
        col.g = Mathf.Pow(col.g, 2.2f);
        col.b = Mathf.Pow(col.b, 2.2f);

        Shader.SetGlobalColor(_FowColor, col);
        Shader.SetGlobalFloat(_FowDesaturation, FowDesaturation);
    }

}
