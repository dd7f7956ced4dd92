/*
 * Renders a stylised top-down map of the active scene into a texture and wraps it in a parchment
 * frame. Callers set the area, resolution, rotation and object containers, and these setters raise
 * a refresh flag. Render rebuilds the map content only when that flag is set, and then always
 * re-runs the parchment step that produces MapTexture. A content rebuild creates a temporary
 * camera and a stripped copy of the terrain tagged MainTerrain, gathers renderers into groups
 * drawn with replacement shaders, and runs a fixed chain of GPU passes. Each pass returns a struct
 * of render textures that later passes read and release, and most textures go through one allocate
 * and one release helper that keep a running and a peak VRAM estimate. RenderHeightMap is a
 * separate path that renders terrain depth into a height texture.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
using System.Collections.Generic;
using UnityEngine.Profiling;

/// <summary>
/// Owns the scene objects it creates during a render (the camera, the terrain copy and the tree
/// prototype clones) and destroys them through ClearCreatedObjectsInScene. After that, fields such
/// as _renderCam compare equal to null under Unity's object equality, so the next access builds
/// fresh objects from the current settings.
/// </summary>
public class RenderMap
{
    /// <summary>
    /// Receives the value stored in CurrentProgress together with a status text. RenderContent and
    /// RenderHeightMap report values from 0 up to 0.95, and the final reset to 0 in RenderFinished
    /// does not go through this callback.
    /// </summary>
    public delegate void ProgressUpdatedDelegate(float progress, string text);
    public delegate void OnRenderFinishedDelegate();
    public delegate void OnRenderStartedDelegate();

    /// <summary>
    /// Container objects whose children supply building meshes. They are searched only when
    /// RenderContent runs, and null entries are skipped. Editing a list does not raise the refresh
    /// flag, so a forced Render is needed before the edits show.
    /// </summary>
    public List<GameObject> BuildingsToRender = new List<GameObject>();
    public List<GameObject> RocksToRender = new List<GameObject>();
    public List<GameObject> PassageObjectsToRender = new List<GameObject>();
    /// <summary>
    /// Extra passage containers used only by RenderHeightMap, where their renderers are appended to
    /// those found under PassageObjectsToRender.
    /// </summary>
    public List<GameObject> HeightmapPassageObjectsToRender = new List<GameObject>();

    /// <summary>
    /// Reference values for the shader scale factors computed in RenderContent. A 4096 resolution
    /// gives a resolution scale of 2, and a map whose larger side is 8000 units gives a size factor
    /// of Lerp(1, 0.5, 0.5) = 0.75.
    /// </summary>
    private const int ReferenceResolution = 2048;
    private const int ReferenceRenderSize = 4000;
    /// <summary>
    /// When both corner transforms are set, SetCornerBounds overwrites the corner settings with
    /// their truncated x and z positions on every call.
    /// </summary>
    private Transform _cornerDownLeftTransform;
    private Transform _cornerUpRightTransform;

    /// <summary>
    /// Private copies created in the constructor. SetSettings and SetParchmentSettings copy into
    /// them, so later edits to the caller's assets have no effect until they are copied again.
    /// </summary>
    private readonly RenderMapSettings _localSettings;
    private readonly ParchmentGeneratorSettings _localParchmentSettings;

    /// <summary>
    /// Optional callbacks, each checked for null before it is invoked.
    /// </summary>
    public ProgressUpdatedDelegate OnProgressUpdated;
    public OnRenderFinishedDelegate OnRenderFinished;
    public OnRenderStartedDelegate OnRenderStarted;

    /// <summary>
    /// Created lazily by RenderCam from the settings at that moment and destroyed after each
    /// render, so corner or rotation changes are picked up by the next camera.
    /// </summary>
    private Camera _renderCam;

    //shaders
    private Material _renderMapTerrain;
    private Material _renderMapTerrainBlack;
    private Material _renderMapBake;
    private Material _renderMapDepth;

    /// <summary>
    /// Renderer groups rebuilt by each RenderContent call and drawn by the mask, colour and
    /// buildings-rocks passes. Each group keeps its own replacement materials.
    /// </summary>
    private RenderersToRender _allWaterRenderers;
    private RenderersToRender _allBuildingsRenderers;
    private RenderersToRender _allPassageObjectsRenderers;
    private RenderersToRender _allRocksRenderers;

    /// <summary>
    /// Clone of the main terrain used for drawing. The passes toggle its heightmap and tree drawing
    /// and swap its material template between the black terrain material and the colour terrain
    /// material.
    /// </summary>
    private Terrain _terrainCopyForRender;
    private PostProcessingBehaviour _postprocess;

    /// <summary>
    /// Prefab clones made by ConvertTreePrototypes and destroyed by ClearCreatedObjectsInScene.
    /// </summary>
    private List<GameObject> _instantiatedPrototypes = new List<GameObject>();

    /// <summary>
    /// Running and peak render-texture memory in megabytes. Each texture's size is truncated to
    /// whole megabytes as it is added or removed, and both counters are reset at the start of
    /// RenderContent.
    /// </summary>
    private int _currentRenderTextureVRAMusage;
    private int _maxRenderTextureVRAMusage;

    /// <summary>
    /// Final parchment-framed texture, obtained with RenderTexture.GetTemporary. Each parchment or
    /// heightmap render replaces it, and callers read it through MapTexture.
    /// </summary>
    private RenderTexture _mapTexture;

    private ParchmentGenerator _parchmentGenerator;
    /// <summary>
    /// Starts true so the first Render builds the content. Setters raise it, and only a completed
    /// RenderContent clears it.
    /// </summary>
    private bool _sceneRenderRefreshNeeded = true;

    /// <summary>
    /// Produced by RGBAMasksPass. The trees mask and the buildings-rocks mask are released inside
    /// that pass, so only the first two masks are still valid for later passes; RenderContent
    /// releases those at the end.
    /// </summary>
    struct ChannelRGBAMasks
    {
        public RenderTexture ChannelRGBAMask1;
        public RenderTexture ChannelRGBAMask2;
        public RenderTexture ChannelRGBAMaskBuldingsRocks;
        public RenderTexture ChannelRGBAMaskTrees;
    }

    /// <summary>
    /// MainColor is the colour target that, after composition, becomes RenderMapResultColor.
    /// </summary>
    struct MainColorDepthPassResult
    {
        public RenderTexture MainColor;
        public RenderTexture MainDepth;
    }

    /// <summary>
    /// Two half-float targets written together by the flood pass; OutlineBlurPass releases them.
    /// </summary>
    struct OutlineFloodPassResult
    {
        public RenderTexture ChannelRGBARawOutline1;
        public RenderTexture ChannelRGBARawOutline2;
    }

    /// <summary>
    /// Blurred copy of the first raw outline texture, bound as the water shore input of the
    /// composition.
    /// </summary>
    struct WaterGaussianBlurPassResult
    {
        public RenderTexture ChannelRGBAWaterGaussianBlur;
    }

    /// <summary>
    /// Blurred outline targets that FinalOutlinesPass reads and then releases.
    /// </summary>
    struct OutlineBlurPassResult
    {
        public RenderTexture ChannelRGBAOutlineBlur1;
        public RenderTexture ChannelRGBAOutlineBlur2;
    }

    /// <summary>
    /// Per-category outline textures. The first holds trees, water, buildings and rocks in R, G, B
    /// and A, and the second holds passage objects in R.
    /// </summary>
    struct FinalOutlinesPassResult
    {
        public RenderTexture ChannelRGBAoutlines1;
        public RenderTexture ChannelRGBAoutlines2;
    }

    /// <summary>
    /// Colour render of buildings and rocks alone, bound as _BuildingsRocksColor in the
    /// composition.
    /// </summary>
    struct BuildingsRocksColorPassResult
    {
        public RenderTexture BuildingsRocksColor;
    }

    /// <summary>
    /// Snapshot of the global lodBias and anti-aliasing values, so a render can change them and put
    /// them back. RenderContent and RenderHeightMap save, set, then restore.
    /// </summary>
    public class QualitySettingsSet
    {
        private bool _settingsSaved;
        public float SavedLodBias;
        public int SavedAliasing;

        public QualitySettingsSet()
        {
            _settingsSaved = false;
        }

        public void SaveCurrentSettings()
        {
            _settingsSaved = true;
            SavedLodBias = QualitySettings.lodBias;
            SavedAliasing = QualitySettings.antiAliasing;
        }

        /// <summary>
        /// Writes the global values without marking anything saved, so a later restore still
        /// returns to the last SaveCurrentSettings snapshot.
        /// </summary>
        public void SetSettings(float lodBias, int antiAliasing)
        {
            QualitySettings.lodBias = lodBias;
            QualitySettings.antiAliasing = antiAliasing;
        }

        /// <summary>
        /// Logs an error and changes nothing if no snapshot was taken.
        /// </summary>
        public void RestorePreviousSettings()
        {
            if (_settingsSaved)
            {
                QualitySettings.lodBias = SavedLodBias;
                QualitySettings.antiAliasing = SavedAliasing;
            }
            else
            {
                Debug.LogError("Can't restore settings before save");
            }
        }
    }

    /// <summary>
    /// Queues a list of meshes for one camera with Graphics.DrawMesh, so they appear only in that
    /// camera's renders. The replacement material used for each entry depends on that entry's
    /// culling option.
    /// </summary>
    public class RenderersToRender
    {

        public Camera Cam;
        /// <summary>
        /// One lazily created material per culling option, indexed by the option's integer value,
        /// so only options with values 0 to 2 fit.
        /// </summary>
        private Material[] _materials = new Material[3];
        /// <summary>
        /// Remembered so that materials created later receive the same mask.
        /// </summary>
        private ColorMask _colorMask = ColorMask.RGBA;
        private string _shaderName;

        public List<RendererToRender> Renderers;

        public int Layer;

        public RenderersToRender(string shaderName, int initAmount, Camera cam, int layer)
        {
            Renderers = new List<RendererToRender>(initAmount);
            _shaderName = shaderName;
            Cam = cam;
            Layer = layer;
        }

        /// <summary>
        /// Updates the stored mask and every material created so far.
        /// </summary>
        public void SetRenderMapMaterialColorMask(ColorMask colorMask)
        {
            _colorMask = colorMask;
            for (int j = 0; j < _materials.Length; j++)
            {
                if (_materials[j] != null)
                {
                    SetMaterialColorMask(_materials[j], _colorMask);
                }
            }
        }

        private void SetMaterialColorMask(Material mat, ColorMask colorMask)
        {
            mat.SetInt("_ColorMask", (int) colorMask);
        }

        public Material RenderMapMaterial(CullingOption culling)
        {
            return GetMaterialForCulling( _shaderName, culling);
        }

        /// <summary>
        /// Creates the material for a culling option on first request, sets its _Cull property to
        /// that option's value and applies the stored colour mask. Later calls return the same
        /// instance.
        /// </summary>
        private Material GetMaterialForCulling(string shaderName, CullingOption culling)
        {
            // Restores a three-slot array if the field was replaced or nulled.
            if (_materials == null || _materials.Length != 3)
            {
                _materials = new Material[3];
            }
            if (_materials[(int) culling] == null)
            {
                _materials[(int) culling] = new Material(Shader.Find(shaderName));
                _materials[(int) culling].SetInt("_Cull", (int) culling);
                SetMaterialColorMask(_materials[(int) culling], _colorMask);
            }

            return _materials[(int) culling];
        }

        /// <summary>
        /// Like the other setters, this reaches only materials already created by earlier draws. A
        /// material created afterwards starts from the shader defaults, which is why RenderContent
        /// sets the group colours only after the mask pass has drawn every group.
        /// </summary>
        public void SetColorForMaterials(string property, Color value)
        {
            for (int j = 0; j < _materials.Length; j++)
            {
                if (_materials[j] != null)
                {
                    _materials[j].SetColor(property, value);
                }
            }
        }

        public void SetFloatForMaterials(string property, float value)
        {
            for (int j = 0; j < _materials.Length; j++)
            {
                if (_materials[j] != null)
                {
                    _materials[j].SetFloat(property, value);
                }
            }
        }

        public void SetVectorForMaterials(string property, Vector4 value)
        {
            for (int j = 0; j < _materials.Length; j++)
            {
                if (_materials[j] != null)
                {
                    _materials[j].SetVector(property, value);
                }
            }
        }
        public void SetVectorForMaterials(string property, Vector3 value)
        {
            for (int j = 0; j < _materials.Length; j++)
            {
                if (_materials[j] != null)
                {
                    _materials[j].SetVector(property, value);
                }
            }
        }

        /// <summary>
        /// With a custom material, every submesh of every entry uses it and the culling option is
        /// ignored. Otherwise each entry draws with the material for its own culling option. Each
        /// submesh is one DrawMesh call with no property block and shadows off, queued on Layer for
        /// Cam.
        /// </summary>
        public void Render(Material customMaterial = null)
        {
            if (customMaterial != null)
            {
                for (int i = 0; i < Renderers.Count; i++)
                {
                    Mesh mesh = Renderers[i].Mesh;
                    var toWorld = Renderers[i].Matrix;
                    for (int j = 0; j < mesh.subMeshCount; j++)
                    {
                        Graphics.DrawMesh(mesh, toWorld, customMaterial, Layer, Cam, j, null, false, false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Renderers.Count; i++)
                {
                    Mesh mesh = Renderers[i].Mesh;
                    var toWorld = Renderers[i].Matrix;
                    CullingOption culling = Renderers[i].Culling;

                    for (int j = 0; j < mesh.subMeshCount; j++)
                    {
                        Graphics.DrawMesh(mesh, toWorld, RenderMapMaterial(culling), Layer, Cam, j, null, false, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One mesh to draw, with its world matrix and culling choice. Entries gathered in this file
    /// pass null for SubMeshMaterials.
    /// </summary>
    public class RendererToRender
    {
        public Mesh Mesh;
        public Renderer Renderer;
        public CullingOption Culling;
        public Material[] SubMeshMaterials;
        public Matrix4x4 Matrix;

        public RendererToRender(Mesh mesh, Renderer renderer, Matrix4x4 matrix, Material[] materials, CullingOption culling)
        {
            Mesh = mesh;
            Renderer = renderer;
            Matrix = matrix;
            SubMeshMaterials = materials;
            Culling = culling;
        }

        /// <summary>
        /// Chooses culling from the sign of the renderer's scale: an odd number of negative axes
        /// mirrors the mesh, so Back is used instead of Front. Scale (-1, 1, 1) gives Back, and
        /// (-1, -1, 1) gives Front.
        /// </summary>
        public RendererToRender(Mesh mesh, Renderer renderer, Matrix4x4 matrix, Material[] materials)
        {
            Mesh = mesh;
            Renderer = renderer;
            Matrix = matrix;
            SubMeshMaterials = materials;
            Culling = IsRendererOddNegativeScale(renderer)
                ? CullingOption.Back
                : CullingOption.Front;
        }
    }

    /// <summary>
    /// Null arguments leave the freshly created settings assets at their defaults. The parchment
    /// settings are copied first, then the map settings, whose setter also raises the refresh flag.
    /// </summary>
    public RenderMap(RenderMapSettings renderMapSettings, ParchmentGeneratorSettings parchmentSettings)
    {
        _localSettings = ScriptableObject.CreateInstance<RenderMapSettings>();
        _localParchmentSettings = ScriptableObject.CreateInstance<ParchmentGeneratorSettings>();
        if (parchmentSettings != null)
        {
            SetParchmentSettings(parchmentSettings);
        }
        if (renderMapSettings != null)
        {
            SetSettings(renderMapSettings);
        }
    }

    public float CurrentProgress { get; private set; }

    public Rect LastCameraRenderRect { get; private set; }

    /// <summary>
    /// If either transform is null, it logs an error and keeps the previous corners.
    /// </summary>
    public void SetCorners(Transform cornerDownLeft, Transform cornerUpRight)
    {
        if (cornerDownLeft == null || cornerUpRight == null)
        {
            Debug.LogError("RenderMap - SetCornerTransforms: Both corner transforms must be different from null!");
            return;
        }

        _cornerDownLeftTransform = cornerDownLeft;
        _cornerUpRightTransform = cornerUpRight;
        // Reads the new transforms into the corner settings right away and clears their hasChanged
        // flags.
        SetCornerBounds();
        _sceneRenderRefreshNeeded = true;
    }

    public void SetQuality(RenderResolutions renderResolutions, RenderMapSettings.AntiAliasingOptions antialiasing)
    {
        _localSettings.RenderResolution = renderResolutions;
        _localSettings.AntiAliasingLevel = antialiasing;
        _sceneRenderRefreshNeeded = true;
    }

    /// <summary>
    /// Uses MapTexture, which throws until a parchment render has produced it, and the viewport
    /// rect saved by that render.
    /// </summary>
    public void SetRawImage(RawImage rawImage, float maxSize)
    {
        ParchmentGenerator.SetRawImage(rawImage, maxSize, LastCameraRenderRect, MapTexture);
    }

    /// <summary>
    /// The rotation becomes the camera's yaw when the next camera is created, and it also turns the
    /// light directions set in RenderContent.
    /// </summary>
    public void SetRotation(RenderMapSettings.RotationOptions rotation)
    {
        _localSettings.RenderRotation = rotation;
        _sceneRenderRefreshNeeded = true;
    }

    /// <summary>
    /// Detaches any corner transforms first, so SetCornerBounds does not replace the given values
    /// with transform positions. The final SetCornerBounds then swaps components so the down-left
    /// corner holds the smaller x and the smaller y.
    /// </summary>
    public void SetCorners(Vector2 cornerDownLeft, Vector2 cornerUpRight)
    {
        DisableCornerTransforms();
        if (_localSettings.CornerDownLeft != cornerDownLeft || _localSettings.CornerUpRight != cornerUpRight)
        {
            _sceneRenderRefreshNeeded = true;
        }
        _localSettings.CornerDownLeft = cornerDownLeft;
        _localSettings.CornerUpRight = cornerUpRight;
        SetCornerBounds();
    }

    public void DisableCornerTransforms()
    {
        _cornerDownLeftTransform = null;
        _cornerUpRightTransform = null;
        SetCornerBounds();
        _sceneRenderRefreshNeeded = true;
    }

    /// <summary>
    /// Copies every setting into the private copy and forces the next Render to rebuild the
    /// content.
    /// </summary>
    public void SetSettings(RenderMapSettings settings)
    {
        settings.CopyTo(_localSettings);
        _sceneRenderRefreshNeeded = true;
    }

    /// <summary>
    /// Parchment settings feed only the parchment step, which runs on every Render, so no refresh
    /// flag is needed.
    /// </summary>
    public void SetParchmentSettings(ParchmentGeneratorSettings settings)
    {
        settings.CopyTo(_localParchmentSettings);
    }

    /// <summary>
    /// Creates the camera on first use, and again after ClearCreatedObjectsInScene has destroyed
    /// it.
    /// </summary>
    protected Camera RenderCam
    {
        get
        {
            if (_renderCam == null)
            {
                _renderCam = CreateRenderCamera();
            }
            return _renderCam;
        }
    }

    /// <summary>
    /// Lazily created shader material, kept across renders.
    /// </summary>
    protected Material RenderMapTerrain
    {
        get
        {
            if (_renderMapTerrain == null)
            {
                _renderMapTerrain = new Material(Shader.Find("Hidden/RenderMap/TerrainFirstPass"));
            }
            return _renderMapTerrain;
        }
    }

    protected Material RenderMapTerrainBlack
    {
        get
        {
            if (_renderMapTerrainBlack == null)
            {
                _renderMapTerrainBlack = new Material(Shader.Find("Hidden/RenderMap/Black"));
            }
            return _renderMapTerrainBlack;
        }
    }
    /// <summary>
    /// The bake material carries most of the post passes. The number passed to each Blit selects
    /// one of its shader passes, and textures and values set on it persist from pass to pass until
    /// overwritten.
    /// </summary>
    protected Material RenderMapBake
    {
        get
        {
            if (_renderMapBake == null)
            {
                _renderMapBake = new Material(Shader.Find("Hidden/RenderMap/RenderMapBake"));
            }
            return _renderMapBake;
        }
    }
    protected Material RenderMapDepth
    {
        get
        {
            if (_renderMapDepth == null)
            {
                _renderMapDepth = new Material(Shader.Find("Hidden/RenderMap/Depth"));
            }
            return _renderMapDepth;
        }
    }
    /// <summary>
    /// Peak megabytes of tracked render textures since the counters were last reset.
    /// </summary>
    public int LastMaxRenderTextureVRAMusage { get { return _maxRenderTextureVRAMusage; } }

    public RenderTexture RenderMapResultColor { get; private set; }

    public bool MapTextureCreated()
    {
        return _mapTexture != null;
    }

    /// <summary>
    /// Throws instead of returning null when no map has been rendered; MapTextureCreated lets
    /// callers check first.
    /// </summary>
    public RenderTexture MapTexture
    {
        get
        {
            if (_mapTexture == null)
            {
                throw new Exception("Unable to get texture, map is not rendered!");
            }
            return _mapTexture;
        }
    }

    /// <summary>
    /// Releases the generator's texture but keeps the generator for reuse.
    /// </summary>
    public void ClearParchmentGenerator()
    {
        if (_parchmentGenerator != null)
        {
            _parchmentGenerator.ReleaseTexture();
        }
    }

    /// <summary>
    /// Absolute extent of the corner rectangle. Corners (100, 200) and (500, 400) give (400, 200).
    /// </summary>
    public static Vector2 GetRenderSize(RenderMapSettings settings)
    {
        return new Vector2(Mathf.Abs(settings.CornerDownLeft.x - settings.CornerUpRight.x),
            Mathf.Abs(settings.CornerDownLeft.y - settings.CornerUpRight.y));
    }

    /// <summary>
    /// With checkForCamera set, it does nothing when no render camera exists. Otherwise it destroys
    /// immediately when asked, or in the editor outside play mode where deferred Destroy cannot be
    /// used, and uses deferred Destroy in play mode.
    /// </summary>
    private void DestroyObject(UnityEngine.Object obj, bool forceImmediate = false, bool checkForCamera = true)
    {
        if (checkForCamera && _renderCam == null)
        {
            return;
        }
        if (forceImmediate || (Application.isEditor && !Application.isPlaying))
        {
            UnityEngine.Object.DestroyImmediate(obj);
        }
        else
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    /// <summary>
    /// Destroys the terrain copy, then the prototype clones, then the camera, all immediately. The
    /// camera goes last because, with checkForCamera set, each call first checks that the camera
    /// still exists.
    /// </summary>
    public void ClearCreatedObjectsInScene(bool checkForCamera = true)
    {
        if (_terrainCopyForRender != null)
        {
            DestroyObject(_terrainCopyForRender.gameObject, forceImmediate: true, checkForCamera: checkForCamera);
        }
        for (int i = 0; i < _instantiatedPrototypes.Count; i++)
        {
            DestroyObject(_instantiatedPrototypes[i], forceImmediate: true, checkForCamera: checkForCamera);
        }
        if (_renderCam != null)
        {
            DestroyObject(_renderCam.gameObject, forceImmediate: true, checkForCamera: checkForCamera);
        }
    }

    /// <summary>
    /// Clamps the rose position to 0..1 on each axis and the scale to 0.25..1.5, and leaves the
    /// rotation as given. For example, position (1.2, -0.1) and scale 2 become (1, 0) and 1.5. Only
    /// the parchment settings change, so no content refresh is requested.
    /// </summary>
    public void SetRoseSettings(Vector2 position, float rotation, float scale)
    {
        if (position.x < 0f)
        {
            position.x = 0f;
        }
        else if (position.x > 1f)
        {
            position.x = 1f;
        }
        if (position.y < 0f)
        {
            position.y = 0f;
        }
        else if (position.y > 1f)
        {
            position.y = 1f;
        }

        if (scale < 0.25f)
        {
            scale = 0.25f;
        }
        else if (scale > 1.5f)
        {
            scale = 1.5f;
        }
        _localParchmentSettings.RosePosition = position;
        _localParchmentSettings.RoseRotation = rotation;
        _localParchmentSettings.RoseScale = scale;
    }

    public void SetRoseActive(bool active)
    {
        _localParchmentSettings.RoseActive = active;
    }

    /// <summary>
    /// Builds a forward-rendering orthographic camera looking straight down, with a yaw equal to
    /// the rotation option's integer value and a transparent clear so uncovered pixels stay at
    /// alpha 0.
    /// </summary>
    private Camera CreateRenderCamera()
    {
        GameObject camObject = new GameObject("RenderMap camera");

        Camera cam = camObject.AddComponent<Camera>();
        cam.renderingPath = RenderingPath.Forward;
        cam.orthographic = true;
        cam.transform.eulerAngles = new Vector3(90f, (int) _localSettings.RenderRotation, 0f);
        cam.farClipPlane = _localSettings.RenderDistance;
        cam.nearClipPlane = 1;
        cam.allowMSAA = true;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = Color.clear;

        Vector2 renderSize = GetRenderSize(_localSettings);

        float posX = _localSettings.CornerDownLeft.x + renderSize.x / 2f;
        float posY = _localSettings.CornerDownLeft.y + renderSize.y / 2f;

        Vector3 pos = cam.transform.position;
        cam.orthographicSize = renderSize.y / 2f;
        Rect rect = cam.rect;

        // A non-square area is letterboxed inside the square target. With size (400, 200), the
        // rect height becomes 0.5 starting at y 0.25 and the orthographic size becomes 200 * 0.5 =
        // 100, so the view spans 200 units vertically and, at a viewport aspect of 2, 400 units
        // horizontally. With (200, 400), the rect width becomes 0.5 and the size stays 200.
        if (renderSize.x > renderSize.y)
        {
            rect.height = renderSize.y * 1f / renderSize.x;
            rect.y = 0.5f - rect.height / 2f;
            cam.orthographicSize = renderSize.x / 2f * rect.height;
        }
        else if (renderSize.x < renderSize.y)
        {
            rect.width = renderSize.x * 1f / renderSize.y;
            rect.x = 0.5f - rect.width / 2f;
        }

        cam.rect = rect;

        // The map lies in the world x-z plane: the centre of the corner rectangle goes to x and z,
        // and the height comes from RenderYPosition.
        pos.x = posX;
        pos.z = posY;
        pos.y = _localSettings.RenderYPosition;
        cam.transform.position = pos;

        return cam;
    }

    /// <summary>
    /// Returns the index of the LOD just before the first one containing a BillboardRenderer, or 0
    /// if LOD0 has one. Without any billboard it returns the last LOD index. Four LODs with a
    /// billboard at index 3 give 2.
    /// </summary>
    private int GetTargetLodIndex(LODGroup lodGroup)
    {
        LOD[] lodLevels = lodGroup.GetLODs();
        int lodIndex = 0;
        for (int a = 0; a < lodLevels.Length; a++)
        {
            lodIndex++;
            Renderer[] renderers = lodLevels[a].renderers;
            for (int j = 0; j < renderers.Length; j++)
            {
                if (renderers[j] is BillboardRenderer)
                {
                    if (a == 0)
                    {
                        return 0;
                    }
                    return a - 1;
                }
            }
        }

        return lodIndex - 1;
    }

    /// <summary>
    /// Rewrites the terrain copy's tree prototypes and instances in place and returns the prefab
    /// clones it creates. Through treeMaterials it also returns each replacement material, made
    /// once per original material.
    /// </summary>
    private List<GameObject> ConvertTreePrototypes(TerrainData terrainData, out List<Material> treeMaterials)
    {
        treeMaterials = new List<Material>();

        TreePrototype[] oldProtos = terrainData.treePrototypes;
        TreeInstance[] oldInstances = terrainData.treeInstances;
        float[] oldProtoSpace = new float[oldProtos.Length];
        List<GameObject> instantiatedPrototypes = new List<GameObject>();
        Dictionary<int, Material> allMaterials = new Dictionary<int, Material>();
        Shader shader = Shader.Find("Nature/RenderMapSpeedTree");
        List<Vector3> verts = new List<Vector3>();
        List<Color> colors = new List<Color>();
        List<int> triangles = new List<int>();
        int[] oldToNewProtos = new int[oldProtos.Length];
        List<TreePrototype> prototypes = new List<TreePrototype>(oldProtos.Length);

        // Prototypes whose prefab is tagged MapRenderInvisible are dropped. oldToNewProtos maps
        // each old index to its new position or to -1, so with three prototypes and only index 1
        // tagged, the map is 0, -1, 1.
        for (int i = 0; i < oldProtos.Length; i++)
        {
            if (!oldProtos[i].prefab.CompareTag("MapRenderInvisible"))
            {
                prototypes.Add(oldProtos[i]);
                oldToNewProtos[i] = prototypes.Count - 1;
                continue;
            }
            oldToNewProtos[i] = -1;
        }

        for (int treePrototypeIndex = 0; treePrototypeIndex < prototypes.Count; treePrototypeIndex++)
        {
            GameObject originalObject = prototypes[treePrototypeIndex].prefab;

            // The clone is edited instead of the prefab asset, and it is kept in the returned list
            // so it can be destroyed later.
            GameObject prefab = UnityEngine.Object.Instantiate(originalObject);
            LODGroup lodGroup = prefab.GetComponent<LODGroup>();
            // Only LOD0 renderers are kept. The GameObjects of renderers in the other LODs are
            // destroyed, and the group is reset to a single LOD.
            if (lodGroup != null && lodGroup.lodCount > 0)
            {
                int targetLodIndex = 0;
                LOD[] lods = lodGroup.GetLODs();
                Renderer[] newRenderers = null;
                for (int j = 0; j < lods.Length; j++)
                {
                    Renderer[] oldRenderers = lods[j].renderers;
                    if (j == targetLodIndex)
                    {
                        newRenderers = oldRenderers;
                    }
                    else
                    {
                        for (int k = 0; k < oldRenderers.Length; k++)
                        {
                            if (oldRenderers[k] != null)
                            {
                                UnityEngine.Object.DestroyImmediate(oldRenderers[k].gameObject);
                            }
                        }
                    }
                }
                lods = new LOD[1];
                lods[0].renderers = newRenderers;
                lodGroup.SetLODs(lods);
            }

            // The largest x-by-z bounds footprint among the clone's mesh renderers, stored under
            // the new prototype index that the instance filter below uses.
            MeshRenderer[] renderers = prefab.GetComponentsInChildren<MeshRenderer>(true);
            float maxArea = 0;
            for (int k = 0; k < renderers.Length; k++)
            {
                float area = renderers[k].bounds.size.x * renderers[k].bounds.size.z;
                if (area > maxArea)
                {
                    maxArea = area;
                }
            }
            oldProtoSpace[treePrototypeIndex] = maxArea;

            // Each mesh is copied and its vertex colours rewritten so that green and blue carry
            // the vertex's x and z position, normalised to the mesh's horizontal extent. With x
            // running from 0 to 4, a vertex at x = 2 gets green 0.5. Meshes without colours get
            // red and alpha 1.
            MeshFilter[] meshFilters = prefab.GetComponentsInChildren<MeshFilter>(true);
            for (int k = 0; k < meshFilters.Length; k++)
            {
                Mesh originalMesh = meshFilters[k].sharedMesh;
                Mesh newMesh = UnityEngine.Object.Instantiate(originalMesh);
                originalMesh.GetVertices(verts);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                for (int j = 0; j < verts.Count; j++)
                {
                    Vector3 vert = verts[j];
                    if (vert.x > max.x)
                    {
                        max.x = vert.x;
                    }
                    if (vert.z > max.z)
                    {
                        max.z = vert.z;
                    }
                    if (vert.x < min.x)
                    {
                        min.x = vert.x;
                    }
                    if (vert.z < min.z)
                    {
                        min.z = vert.z;
                    }
                }

                originalMesh.GetColors(colors);

                if (colors == null || colors.Count == 0)
                {
                    Color[] newColors = new Color[verts.Count];

                    for (int j = 0; j < verts.Count; j++)
                    {
                        Vector3 v = verts[j];
                        float x = (v.x - min.x) / (max.x - min.x);
                        float z = (v.z - min.z) / (max.z - min.z);
                        newColors[j] = new Color(1f, x, z, 1f);
                    }

                    newMesh.colors = newColors;
                }
                else
                {
                    for (int j = 0; j < verts.Count; j++)
                    {
                        Vector3 v = verts[j];
                        float x = (v.x - min.x) / (max.x - min.x);
                        float z = (v.z - min.z) / (max.z - min.z);
                        Color c = colors[j];
                        c.g = x;
                        c.b = z;
                        colors[j] = c;
                    }
                    newMesh.SetColors(colors);
                }
                // Uploads the data while leaving the mesh readable.
                newMesh.UploadMeshData(false);
                meshFilters[k].sharedMesh = newMesh;
            }
            // Each distinct original material, keyed by instance ID, is cloned once with the
            // RenderMapSpeedTree shader and shared by every prototype that uses it.
            for (int j = 0; j < renderers.Length; j++)
            {
                Material[] modMaterials = renderers[j].sharedMaterials;
                for (int k = 0; k < modMaterials.Length; k++)
                {
                    Material originalMaterial = modMaterials[k];
                    Material mat;
                    if (!allMaterials.TryGetValue(originalMaterial.GetInstanceID(), out mat))
                    {
                        mat = UnityEngine.Object.Instantiate(originalMaterial);
                        mat.shader = shader;
                        allMaterials.Add(originalMaterial.GetInstanceID(), mat);
                        treeMaterials.Add(mat);
                    }

                    modMaterials[k] = mat;
                }
                renderers[j].sharedMaterials = modMaterials;
            }



            // The converted clone replaces the prototype's prefab; the change reaches the terrain
            // when the array is assigned back below.
            prototypes[treePrototypeIndex].prefab = prefab;
            instantiatedPrototypes.Add(prefab);
        }

        List<TreeInstance> treeInstances = new List<TreeInstance>(oldProtos.Length);

        // MinTreeSize is squared because it is compared with an area. With MinTreeSize 2 the
        // threshold is 4, so an instance with widthScale 0.5 on a prototype footprint of 10 scores
        // 5 and is kept, while widthScale 0.3 scores 3 and is dropped.
        float minTreeSize = _localSettings.MinTreeSize * _localSettings.MinTreeSize;
        for (int i = 0; i < oldInstances.Length; i++)
        {
            TreeInstance instance = oldInstances[i];
            //skip trees whose prototype is excluded from the render
            if (oldToNewProtos[instance.prototypeIndex] == -1)
            {
                continue;
            }
            // The index is remapped before the footprint lookup because oldProtoSpace is filled by
            // new index.
            instance.prototypeIndex = oldToNewProtos[instance.prototypeIndex];
            float spaceAmount = instance.widthScale * oldProtoSpace[instance.prototypeIndex];
            if (spaceAmount > minTreeSize)
            {
                treeInstances.Add(instance);
            }
        }
        terrainData.treeInstances = treeInstances.ToArray();
        terrainData.treePrototypes = prototypes.ToArray();

        return instantiatedPrototypes;
    }

    /// <summary>
    /// Clones the terrain and its TerrainData so later changes apply only to the copy. The copy is
    /// enabled on the Terrain layer with no detail objects, zero pixel error for full heightmap
    /// detail and a base map distance past the render distance, and it gets a custom material built
    /// from the named shader.
    /// </summary>
    private Terrain GetTerrainConvertedCopy(Terrain terrain, string shaderName = "Hidden/RenderMap/Black")
    {
        TerrainData origData = terrain.terrainData;
        Terrain terrainCopy = UnityEngine.Object.Instantiate(terrain);
        terrainCopy.enabled = true;
        terrainCopy.detailObjectDensity = 0f;
        terrainCopy.gameObject.layer = Layers.Terrain;
        terrainCopy.heightmapPixelError = 0f;
        terrainCopy.basemapDistance = _localSettings.RenderDistance + 100;
        terrainCopy.materialType = Terrain.MaterialType.Custom;
        terrainCopy.materialTemplate = new Material(Shader.Find(shaderName));
        TerrainData terrainData = UnityEngine.Object.Instantiate(origData);
        terrainCopy.terrainData = terrainData;
        return terrainCopy;
    }

    /// <summary>
    /// Replaces each splat layer of the copied data with reduced textures and a tile size five
    /// times larger. The diffuse is downscaled by 8 through bake pass 0 and read back. A mip of
    /// that readback whose width is 8 supplies the _Palette colours for bake pass 2, whose output
    /// becomes the new diffuse. Normal maps are downscaled by 64 through pass 1 into linear
    /// textures.
    /// </summary>
    private void ConvertSplatPrototypes(TerrainData terrainData)
    {
        SplatPrototype[] splats = terrainData.splatPrototypes;
        Material materialBaseCol = new Material(Shader.Find("Hidden/RenderMap/RenderMapBake"));

        int colorCompression = 8;
        int normalCompression = 64;
        //the minimum resolution for the color texture
        int minColorResolutionSize = 8;

        for (int splatIndex = 0; splatIndex < splats.Length; splatIndex++)
        {
            splats[splatIndex].tileSize *= 5;
            Texture2D diffTexture = splats[splatIndex].texture;
            int newDiffSize = diffTexture.width / colorCompression;
            int newDiffSize2 = diffTexture.height / colorCompression;
            RenderTexture tempOne = RenderTexture.GetTemporary(newDiffSize, newDiffSize2, 0, RenderTextureFormat.ARGB32,
                RenderTextureReadWrite.sRGB);

            // The active render texture is saved and restored around each readback, since
            // ReadPixels reads from whichever texture is active.
            RenderTexture current = RenderTexture.active;
            Graphics.Blit(diffTexture, tempOne, materialBaseCol, 0);
            RenderTexture.active = tempOne;
            Texture2D outCol = new Texture2D(newDiffSize, newDiffSize2, TextureFormat.ARGB32, true);
            outCol.ReadPixels(new Rect(0, 0, newDiffSize, newDiffSize2), 0, 0);
            int realBakeWidth = outCol.width;
            int targetMipLevel = 0;
            // Halves the width once per mip level until it reaches minColorResolutionSize. A
            // 1024-wide source gives 128, then 64, 32, 16 and 8, so mip level 4 is used.
            for (targetMipLevel = 0; targetMipLevel < outCol.mipmapCount; targetMipLevel++)
            {
                if (realBakeWidth == minColorResolutionSize)
                {
                    break;
                }
                realBakeWidth /= 2;
            }
            Color[] pixels = outCol.GetPixels(targetMipLevel);
            materialBaseCol.SetColorArray("_Palette", pixels);
            Graphics.Blit(diffTexture, tempOne, materialBaseCol, 2);
            RenderTexture.active = tempOne;
            outCol.Resize(newDiffSize, newDiffSize2);
            outCol.ReadPixels(new Rect(0, 0, newDiffSize, newDiffSize2), 0, 0);
            outCol.Apply(updateMipmaps: true);
            RenderTexture.active = current;
            RenderTexture.ReleaseTemporary(tempOne);
            splats[splatIndex].texture = outCol;

            Texture2D normTex = splats[splatIndex].normalMap;
            if (normTex == null)
            {
                continue;
            }
            int newNormSize = normTex.width / normalCompression;
            int newNormSize2 = normTex.height / normalCompression;
            RenderTexture tempTwo = RenderTexture.GetTemporary(newNormSize, newNormSize2, 0, RenderTextureFormat.ARGB32,
                RenderTextureReadWrite.Linear);
            current = RenderTexture.active;
            Graphics.Blit(normTex, tempTwo, materialBaseCol, 1);
            RenderTexture.active = tempTwo;
            Texture2D outNorm = new Texture2D(newNormSize, newNormSize2, TextureFormat.ARGB32, true, true);
            outNorm.ReadPixels(new Rect(0, 0, newNormSize, newNormSize2), 0, 0);
            outNorm.Apply(updateMipmaps: true);
            RenderTexture.active = current;
            RenderTexture.ReleaseTemporary(tempTwo);
            splats[splatIndex].normalMap = outNorm;
        }
        // The modified prototypes take effect only once the array is assigned back.
        terrainData.splatPrototypes = splats;
    }

    /// <summary>
    /// Collects mesh renderers under every root of the active scene. The buffer list is refilled
    /// for each root and appended to the result.
    /// </summary>
    private List<MeshRenderer> GatherAllMeshRenderers(bool includeDisabled)
    {
        List<MeshRenderer> allMeshRenderers = new List<MeshRenderer>(10000);
        Scene currentScene = SceneManager.GetActiveScene();
        GameObject[] rootGameObjecs = currentScene.GetRootGameObjects();
        List<MeshRenderer> renderers = new List<MeshRenderer>();
        for (int i = 0; i < rootGameObjecs.Length; i++)
        {
            rootGameObjecs[i].GetComponentsInChildren<MeshRenderer>(includeDisabled, renderers);
            allMeshRenderers.AddRange(renderers);
        }
        return allMeshRenderers;
    }

    /// <summary>
    /// For each container, LOD groups contribute only their LOD0 mesh renderers. Every renderer
    /// listed in any LOD is recorded in ignoreRenderers, so the plain renderer loop neither adds it
    /// again nor adds higher LODs. A renderer is skipped when it is inactive or disabled (unless
    /// includeDisabled is set), tagged MapRenderInvisible, or lacking a mesh filter with a mesh.
    /// The ignore set is shared across containers.
    /// </summary>
    private List<RendererToRender> GatherAllRenderersFromContainers(List<GameObject> containers, bool includeDisabled)
    {
        List<RendererToRender> allRenderers = new List<RendererToRender>(10000);

        List<MeshRenderer> renderers = new List<MeshRenderer>();
        List<LODGroup> lodGroups = new List<LODGroup>();
        HashSet<int> ignoreRenderers = new HashSet<int>();
        for (int i = 0; i < containers.Count; i++)
        {
            if (containers[i] == null)
            {
                continue;
            }
            containers[i].GetComponentsInChildren<MeshRenderer>(includeDisabled, renderers);
            containers[i].GetComponentsInChildren<LODGroup>(includeDisabled, lodGroups);
            for (int j = 0; j < lodGroups.Count; j++)
            {
                LODGroup group = lodGroups[j];
                // A group without LODs contributes nothing and leaves its renderers to the plain
                // loop.
                if (group.lodCount == 0)
                {
                    continue;
                }
                LOD[] lods = group.GetLODs();
                for (int l = 0; l < lods.Length; l++)
                {
                    if (l == 0)
                    {
                        Renderer[] lodRenderers = lods[l].renderers;
                        for (int k = 0; k < lodRenderers.Length; k++)
                        {
                            MeshRenderer renderer = lodRenderers[k] as MeshRenderer;
                            if (renderer == null)
                            {
                                continue;
                            }
                            if (!includeDisabled)
                            {
                                if (!renderer.gameObject.activeSelf || !renderer.enabled)
                                {
                                    continue;
                                }
                            }

                            if (renderer.CompareTag("MapRenderInvisible"))
                            {
                                continue;
                            }
                            MeshFilter filter = renderer.gameObject.GetComponent<MeshFilter>();
                            if (filter == null || filter.sharedMesh == null)
                            {
                                continue;
                            }
                            // Culling comes from the sign of the renderer's scale, through the
                            // four-argument constructor.
                            allRenderers.Add(new RendererToRender(filter.sharedMesh, renderer,
                                renderer.localToWorldMatrix, null));

                            ignoreRenderers.Add(renderer.GetInstanceID());
                        }
                    }
                    else
                    {
                        Renderer[] lodRenderers = lods[l].renderers;
                        for (int k = 0; k < lodRenderers.Length; k++)
                        {
                            MeshRenderer renderer = lodRenderers[k] as MeshRenderer;
                            if (renderer == null)
                            {
                                continue;
                            }


                            ignoreRenderers.Add(renderer.GetInstanceID());
                        }
                    }
                }
            }
            for (int j = 0; j < renderers.Count; j++)
            {
                MeshRenderer renderer = renderers[j];

                if (ignoreRenderers.Contains(renderer.GetInstanceID()))
                {
                    continue;
                }

                if (!includeDisabled)
                {
                    if (!renderer.gameObject.activeSelf || !renderer.enabled)
                    {
                        continue;
                    }
                }
                if (renderer.CompareTag("MapRenderInvisible"))
                {
                    continue;
                }

                MeshFilter filter = renderer.gameObject.GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                {
                    continue;
                }
                allRenderers.Add(new RendererToRender(filter.sharedMesh, renderer,
                    renderer.localToWorldMatrix, null));
            }
        }

        return allRenderers;
    }

    /// <summary>
    /// Picks renderers on the Water layer whose GameObject is active, or all of them if
    /// includeDisabled is set. Those tagged MapRenderInvisible or without a mesh are skipped, and
    /// the renderer's enabled flag is not checked.
    /// </summary>
    private List<RendererToRender> GatherAllWaterRenderers(List<MeshRenderer> allMeshRenderers, bool includeDisabled)
    {
        List<RendererToRender> allRenderers = new List<RendererToRender>(100);

        for (int i = 0; i < allMeshRenderers.Count; i++)
        {
            MeshRenderer renderer = allMeshRenderers[i];
            if (renderer.gameObject.layer == Layers.Water)
            {
                if (renderer.gameObject.activeSelf || includeDisabled)
                {
                    if (!renderer.gameObject.CompareTag("MapRenderInvisible"))
                    {
                        MeshFilter filter = renderer.gameObject.GetComponent<MeshFilter>();
                        if (filter == null || filter.sharedMesh == null)
                        {
                            continue;
                        }
                        allRenderers.Add(new RendererToRender(filter.sharedMesh, renderer,
                            renderer.localToWorldMatrix, null));
                    }
                }
            }

        }
        return allRenderers;
    }

    /// <summary>
    /// Packs the flags into components of 1 or 0. The first vector covers R, G, B and A of the
    /// first outline texture, and the second covers only R of the second texture.
    /// </summary>
    private void SetShaderMaskInvertFlags(Material mat, bool r1, bool g1, bool b1, bool a1, bool r2)
    {
        mat.SetVector("_InvertOutline1", new Vector4(r1 ? 1 : 0, g1 ? 1 : 0, b1 ? 1 : 0, a1 ? 1 : 0));
        mat.SetVector("_InvertOutline2", new Vector4(r2 ? 1 : 0, 0, 0, 0));
    }

    private void SetMaterialColorMask(Material mat, ColorMask mask)
    {
        mat.SetFloat("_ColorMask", (int)mask);
    }

    private void SetMaterialColorMask(List<Material> materials, ColorMask mask)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            SetMaterialColorMask(materials[i], mask);
        }
    }

    private void ClearRenderTexture(RenderTexture renderTexture)
    {
        RenderTexture currentActiveRT = RenderTexture.active;

        RenderTexture.active = renderTexture;
        GL.Clear(true, true, Color.clear);
        RenderTexture.active = currentActiveRT;
    }

    /// <summary>
    /// Binds a colour buffer and a depth buffer directly and draws a full-screen quad, which,
    /// unlike Graphics.Blit, allows several colour targets at once.
    /// </summary>
    private void GraphicsBlit(RenderTexture colorBuffer, RenderTexture depthBuffer, Material mat, int pass)
    {
        Graphics.SetRenderTarget(colorBuffer.colorBuffer, depthBuffer.depthBuffer);
        RenderFullScreenQuad(mat, pass);
    }

    /// <summary>
    /// Uses the first colour texture's depth buffer.
    /// </summary>
    private void GraphicsBlit(RenderTexture[] colorBuffers, Material mat, int pass)
    {
        GraphicsBlit(colorBuffers, colorBuffers[0], mat, pass);
    }
    private void GraphicsBlit(RenderTexture[] colorBuffers, RenderTexture depthBuffer, Material mat, int pass)
    {
        RenderBuffer[] colorBuffersArray = new RenderBuffer[colorBuffers.Length];
        for (int i = 0; i < colorBuffers.Length; i++)
        {
            colorBuffersArray[i] = colorBuffers[i].colorBuffer;
        }
        
        Graphics.SetRenderTarget(colorBuffersArray, depthBuffer.depthBuffer);
        RenderFullScreenQuad(mat, pass);
    }

    /// <summary>
    /// LoadOrtho maps 0..1 to the whole target, so the quad covers it exactly, with texture
    /// coordinates running from 0 to 1 across it.
    /// </summary>
    private void RenderFullScreenQuad(Material mat, int pass)
    {
        GL.PushMatrix();
        GL.LoadOrtho(); 

        mat.SetPass(pass);
        GL.Begin(GL.QUADS);
        GL.TexCoord2(0.0f, 0.0f);
        GL.Vertex3(0.0f, 0.0f, 0.1f);
        GL.TexCoord2(1.0f, 0.0f);
        GL.Vertex3(1.0f, 0.0f, 0.1f);
        GL.TexCoord2(1.0f, 1.0f);
        GL.Vertex3(1.0f, 1.0f, 0.1f);
        GL.TexCoord2(0.0f, 1.0f);
        GL.Vertex3(0.0f, 1.0f, 0.1f);
        GL.End();

        GL.PopMatrix();
    }

    /// <summary>
    /// The behaviour stays disabled outside this method so it does not run during RenderCam.Render.
    /// Here it is enabled, its callbacks are called in camera order, the result is written to a
    /// temporary target and copied back into target with bake pass 0, and the behaviour is disabled
    /// again.
    /// </summary>
    private void PostProcessRenderTexture(Camera cam, RenderTexture target)
    {
        if (!_postprocess.enabled)
        {
            _postprocess.enabled = true;
        }

        _postprocess.OnPreCull();
        _postprocess.OnPreRender();
        // The temporary target takes its size from the render resolution, and its depth, format
        // and anti-aliasing from target.
        RenderTexture postProcTarget = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, target.depth, target.format, RenderTextureReadWrite.Linear,
            target.antiAliasing);
        _postprocess.OnRenderImage(target, postProcTarget);
        Graphics.Blit(postProcTarget, target, RenderMapBake, 0);
        ReleaseAndDestroyTemporaryRenderTexture(postProcTarget);
        _postprocess.OnPostRender();
        _postprocess.enabled = false;
    }

    /// <summary>
    /// Copies the first raw outline texture into the result, sets the blur parameters, then runs
    /// bake pass 6 into a temporary and pass 7 back into the result. It must run before
    /// OutlineBlurPass, which releases the flood textures.
    /// </summary>
    private WaterGaussianBlurPassResult WaterGaussianBlurPass(OutlineFloodPassResult floodPassResult)
    {
        WaterGaussianBlurPassResult result = new WaterGaussianBlurPassResult();

        result.ChannelRGBAWaterGaussianBlur = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);

        RenderTexture temp = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);

        Graphics.Blit(floodPassResult.ChannelRGBARawOutline1, result.ChannelRGBAWaterGaussianBlur);

        RenderMapBake.SetFloat("_BlurStandardDeviation", _localSettings.BlurStandardDeviation);
        RenderMapBake.SetFloat("_BlurSize", _localSettings.BlurSize);
        RenderMapBake.SetFloat("_BlurSamples", _localSettings.BlurSamples);

        Graphics.Blit(result.ChannelRGBAWaterGaussianBlur, temp, RenderMapBake, 6);

        Graphics.Blit(temp, result.ChannelRGBAWaterGaussianBlur, RenderMapBake, 7);

        ReleaseAndDestroyTemporaryRenderTexture(temp);
        return result;
    }

    /// <summary>
    /// Subtracts the texture's size from the running VRAM count before releasing it, so the amount
    /// matches what the allocation helpers added.
    /// </summary>
    private void ReleaseAndDestroyRenderTexture(RenderTexture renderTexture)
    {
        _currentRenderTextureVRAMusage -=
                (int)(Profiler.GetRuntimeMemorySizeLong(renderTexture) / 1024f / 1024f);
        renderTexture.Release();
        UnityEngine.Object.DestroyImmediate(renderTexture);
    }

    /// <summary>
    /// Null-safe release of a texture obtained from RenderTexture.GetTemporary. The size is read
    /// before release for the same reason, and the active target is cleared during the release and
    /// restored afterwards. Passing false for recalculateVramUsage skips the subtraction.
    /// </summary>
    private void ReleaseAndDestroyTemporaryRenderTexture(RenderTexture renderTexture, bool recalculateVramUsage = true)
    {
        if (renderTexture != null)
        {
            if (recalculateVramUsage)
            {
                _currentRenderTextureVRAMusage -=
                (int)(Profiler.GetRuntimeMemorySizeLong(renderTexture) / 1024f / 1024f);
            }
            RenderTexture original = RenderTexture.active;
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);
            UnityEngine.Object.DestroyImmediate(renderTexture);
            RenderTexture.active = original;
        }
    }

    /// <summary>
    /// Creates the texture immediately so its memory can be measured, then adds it to the running
    /// count and raises the peak if exceeded. A 2048 by 2048 ARGB32 colour buffer alone is 16 MB.
    /// </summary>
    private RenderTexture GetCreateTemporaryRenderTexture(int width, int height, int depth, RenderTextureFormat format
        , RenderTextureReadWrite readWrite, int antiAliasing)
    {
        RenderTexture result = RenderTexture.GetTemporary(width, height, depth, format, readWrite, antiAliasing);
        if (!result.IsCreated())
        {
            result.Create();
        }
        _currentRenderTextureVRAMusage +=
            (int)(Profiler.GetRuntimeMemorySizeLong(result) / 1024f / 1024f);

        if (_currentRenderTextureVRAMusage > _maxRenderTextureVRAMusage)
        {
            _maxRenderTextureVRAMusage = _currentRenderTextureVRAMusage;
        }
        return result;
    }

    /// <summary>
    /// Allocates a non-temporary texture with the same VRAM tracking; anti-aliasing values below 1
    /// are stored as 0.
    /// </summary>
    private RenderTexture CreateRenderTexture(int width, int height, int depth, RenderTextureFormat format,
        RenderTextureReadWrite readWrite, int antiAliasing, bool useMipMap = false, FilterMode filterMode = FilterMode.Bilinear)
    {
        RenderTexture result = new RenderTexture(width, height, depth, format, readWrite);
        if (antiAliasing < 1)
        {
            antiAliasing = 0;
        }
        result.antiAliasing = antiAliasing;
        result.filterMode = filterMode;
        result.useMipMap = useMipMap;
        result.Create();
        _currentRenderTextureVRAMusage +=
            (int)(Profiler.GetRuntimeMemorySizeLong(result) / 1024f / 1024f);

        if (_currentRenderTextureVRAMusage > _maxRenderTextureVRAMusage)
        {
            _maxRenderTextureVRAMusage = _currentRenderTextureVRAMusage;
        }
        return result;
    }

    /// <summary>
    /// Runs bake pass 8 five times, with _OutlineMaskMode 0 to 4 and each category's own sharpness
    /// and size. The colour mask limits each write to one channel, so trees, water, buildings and
    /// rocks accumulate in R, G, B and A of the first target instead of overwriting each other, and
    /// passage objects go to R of the second. The mask inputs are rebound here because earlier
    /// passes pointed those bindings at other textures.
    /// </summary>
    private FinalOutlinesPassResult FinalOutlinesPass(ChannelRGBAMasks rgbaMasks, OutlineBlurPassResult outlineBlurPassResult)
    {
        FinalOutlinesPassResult result = new FinalOutlinesPassResult();
        result.ChannelRGBAoutlines1 = GetCreateTemporaryRenderTexture((int) _localSettings.RenderResolution,
            (int) _localSettings.RenderResolution, 0, RenderTextureFormat.ARGB32,
            RenderTextureReadWrite.Linear, 1);

        result.ChannelRGBAoutlines2 = GetCreateTemporaryRenderTexture((int) _localSettings.RenderResolution,
            (int) _localSettings.RenderResolution, 0, RenderTextureFormat.ARGB32,
            RenderTextureReadWrite.Linear, 1);

        RenderMapBake.SetTexture("_ChannelRGBAMask1", rgbaMasks.ChannelRGBAMask1);
        RenderMapBake.SetTexture("_ChannelRGBAMask2", rgbaMasks.ChannelRGBAMask2);

        RenderMapBake.SetInt("_OutlineMaskMode", 0);
        RenderMapBake.SetFloat("_OutlineSharpness", _localSettings.TreeOutlineSharpness);
        RenderMapBake.SetFloat("_OutlineSize", _localSettings.TreeOutlineSize);
        SetMaterialColorMask(RenderMapBake, ColorMask.R);
        Graphics.Blit(outlineBlurPassResult.ChannelRGBAOutlineBlur1, result.ChannelRGBAoutlines1, RenderMapBake, 8);

        RenderMapBake.SetInt("_OutlineMaskMode", 1);
        RenderMapBake.SetFloat("_OutlineSharpness", _localSettings.WaterOutlineSharpness);
        RenderMapBake.SetFloat("_OutlineSize", _localSettings.WaterOutlineSize);
        SetMaterialColorMask(RenderMapBake, ColorMask.G);
        Graphics.Blit(outlineBlurPassResult.ChannelRGBAOutlineBlur1, result.ChannelRGBAoutlines1, RenderMapBake, 8);

        RenderMapBake.SetInt("_OutlineMaskMode", 2);
        RenderMapBake.SetFloat("_OutlineSharpness", _localSettings.BuildingsOutlineSharpness);
        RenderMapBake.SetFloat("_OutlineSize", _localSettings.BuildingsOutlineSize);
        SetMaterialColorMask(RenderMapBake, ColorMask.B);
        Graphics.Blit(outlineBlurPassResult.ChannelRGBAOutlineBlur1, result.ChannelRGBAoutlines1, RenderMapBake, 8);

        RenderMapBake.SetInt("_OutlineMaskMode", 3);
        RenderMapBake.SetFloat("_OutlineSharpness", _localSettings.RocksOutlineSharpness);
        RenderMapBake.SetFloat("_OutlineSize", _localSettings.RocksOutlineSize); 
        SetMaterialColorMask(RenderMapBake, ColorMask.A);
        Graphics.Blit(outlineBlurPassResult.ChannelRGBAOutlineBlur1, result.ChannelRGBAoutlines1, RenderMapBake, 8);

        RenderMapBake.SetInt("_OutlineMaskMode", 4);
        RenderMapBake.SetFloat("_OutlineSharpness", _localSettings.PassageObjectsOutlineSharpness);
        RenderMapBake.SetFloat("_OutlineSize", _localSettings.PassageObjectsOutlineSize);
        SetMaterialColorMask(RenderMapBake, ColorMask.R);
        Graphics.Blit(outlineBlurPassResult.ChannelRGBAOutlineBlur2, result.ChannelRGBAoutlines2, RenderMapBake, 8);

        // The blur textures are no longer needed after this pass.
        ReleaseAndDestroyTemporaryRenderTexture(outlineBlurPassResult.ChannelRGBAOutlineBlur1);
        ReleaseAndDestroyTemporaryRenderTexture(outlineBlurPassResult.ChannelRGBAOutlineBlur2);

        return result;
    }

    /// <summary>
    /// Copies the raw outlines into the results and binds those results as the pass inputs. It then
    /// runs bake pass 5 OutlineBlurIterations times into two temporaries at once, copying them back
    /// each time so every iteration reads the previous one's output. With zero iterations the
    /// results are plain copies. The flood textures are released at the end.
    /// </summary>
    private OutlineBlurPassResult OutlineBlurPass(OutlineFloodPassResult floodPassResult)
    {
        OutlineBlurPassResult result = new OutlineBlurPassResult();

        result.ChannelRGBAOutlineBlur1 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution, 
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);

        result.ChannelRGBAOutlineBlur2 = GetCreateTemporaryRenderTexture((int) _localSettings.RenderResolution,
            (int) _localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);

        RenderTexture tempBlur1 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);

        RenderTexture tempBlur2 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);
        
        RenderMapBake.SetTexture("_BlurFloodMask1", floodPassResult.ChannelRGBARawOutline1);
        RenderMapBake.SetTexture("_BlurFloodMask2", floodPassResult.ChannelRGBARawOutline2);

        Graphics.Blit(floodPassResult.ChannelRGBARawOutline1, result.ChannelRGBAOutlineBlur1);
        Graphics.Blit(floodPassResult.ChannelRGBARawOutline2, result.ChannelRGBAOutlineBlur2);

        RenderMapBake.SetTexture("_ChannelRGBAMask1", result.ChannelRGBAOutlineBlur1);
        RenderMapBake.SetTexture("_ChannelRGBAMask2", result.ChannelRGBAOutlineBlur2);

        // Iterations are numbered from 1 in _BlurIteration.
        for (int i = 1; i <= _localSettings.OutlineBlurIterations; i++)
        {
            RenderMapBake.SetInt("_BlurIteration", i);
            GraphicsBlit(new[]{tempBlur1, tempBlur2}, RenderMapBake, 5);
            Graphics.CopyTexture(tempBlur1, result.ChannelRGBAOutlineBlur1);
            
            Graphics.CopyTexture(tempBlur2, result.ChannelRGBAOutlineBlur2);
        }
        
        ReleaseAndDestroyTemporaryRenderTexture(tempBlur1);
        ReleaseAndDestroyTemporaryRenderTexture(tempBlur2);

        ReleaseAndDestroyTemporaryRenderTexture(floodPassResult.ChannelRGBARawOutline1);
        ReleaseAndDestroyTemporaryRenderTexture(floodPassResult.ChannelRGBARawOutline2);

        return result;
    }

    /// <summary>
    /// Bake pass 3 seeds both raw outline targets from the masks, with only the G channel of the
    /// first mask flagged as inverted. Bake pass 4 then runs OutlineIterations times, each time
    /// writing to temporaries that are copied back, because a pass cannot read and write the same
    /// texture.
    /// </summary>
    private OutlineFloodPassResult OutlineFloodPass(ChannelRGBAMasks rgbaMasks, MainColorDepthPassResult mainColorPassResult)
    {
        OutlineFloodPassResult result = new OutlineFloodPassResult();
        result.ChannelRGBARawOutline1 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);

        result.ChannelRGBARawOutline2 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);

        RenderTexture newDest1 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);

        RenderTexture newDest2 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);

        SetShaderMaskInvertFlags(RenderMapBake, false, true, false, false, false);
        RenderMapBake.SetTexture("_ChannelRGBAMask1", rgbaMasks.ChannelRGBAMask1);
        RenderMapBake.SetTexture("_ChannelRGBAMask2", rgbaMasks.ChannelRGBAMask2);

        GraphicsBlit(new[] { result.ChannelRGBARawOutline1, result.ChannelRGBARawOutline2 }, RenderMapBake, 3);

        int step = _localSettings.OutlineIterations;

        RenderMapBake.SetInt("_FloodOutlineIterations", _localSettings.OutlineIterations);
        // The distance step is 1 / (iterations + 1), so 7 iterations give 0.125.
        RenderMapBake.SetFloat("_FloodDistanceStep", 1f / ((float)step + 1));
        // From here on, the mask bindings point at the outline results; later passes rebind them
        // before their own use.
        RenderMapBake.SetTexture("_ChannelRGBAMask1", result.ChannelRGBARawOutline1);
        RenderMapBake.SetTexture("_ChannelRGBAMask2", result.ChannelRGBARawOutline2);

        for (int j = 0; j < step; j++)
        {
            GraphicsBlit(new[] {newDest1, newDest2}, RenderMapBake, 4);
            Graphics.CopyTexture(newDest1, result.ChannelRGBARawOutline1);
            Graphics.CopyTexture(newDest2, result.ChannelRGBARawOutline2);
        }
        ReleaseAndDestroyTemporaryRenderTexture(newDest1);
        ReleaseAndDestroyTemporaryRenderTexture(newDest2);

        return result;
    }

    /// <summary>
    /// Passes the camera viewport rect shrunk by offset on each side. A rect with x 0 and width 1,
    /// given offset x 0.1, becomes x 0.1 and width 0.8.
    /// </summary>
    private void SetMaterialRenderRect(Material mat, Vector2 offset)
    {
        mat.SetVector("_RenderRect", new Vector4(RenderCam.rect.x + offset.x, RenderCam.rect.y + offset.y, RenderCam.rect.width - 2*offset.x, RenderCam.rect.height - 2*offset.y));
    }

    /// <summary>
    /// Renders the mask targets using the black terrain material and the mask mode set by the
    /// caller. Each DrawMesh group is queued before the RenderCam.Render call that should include
    /// it.
    /// </summary>
    private ChannelRGBAMasks RGBAMasksPass()
    {
        ChannelRGBAMasks result = new ChannelRGBAMasks();
        result.ChannelRGBAMask1 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear,
            (int)_localSettings.AntiAliasingLevel);

        result.ChannelRGBAMask2 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear,
            (int)_localSettings.AntiAliasingLevel);

        
        result.ChannelRGBAMaskBuldingsRocks = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear,
            (int)_localSettings.AntiAliasingLevel);

        result.ChannelRGBAMaskTrees = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear,
            (int)_localSettings.AntiAliasingLevel);

        // Trees-only mask: terrain heightmap off, trees on, and no mesh groups.
        _terrainCopyForRender.drawHeightmap = false;
        _terrainCopyForRender.drawTreesAndFoliage = true;
        RenderCam.SetTargetBuffers(result.ChannelRGBAMaskTrees.colorBuffer, result.ChannelRGBAMaskTrees.depthBuffer);
        RenderCam.Render();

        // Buildings-and-rocks mask: the heightmap with water, rocks and buildings, and no trees.
        _terrainCopyForRender.drawHeightmap = true;
        _terrainCopyForRender.drawTreesAndFoliage = false;
        RenderCam.SetTargetBuffers(result.ChannelRGBAMaskBuldingsRocks.colorBuffer, result.ChannelRGBAMaskBuldingsRocks.depthBuffer);
        _allWaterRenderers.Render();
        
        _allRocksRenderers.Render();
        _allBuildingsRenderers.Render();

        RenderCam.Render();
        
        _terrainCopyForRender.drawHeightmap = true;
        _terrainCopyForRender.drawTreesAndFoliage = false;

        // The heightmap with water and rocks only. A copy of this state is kept in temp0 before
        // the combined render overwrites the target.
        RenderCam.SetTargetBuffers(result.ChannelRGBAMask1.colorBuffer, result.ChannelRGBAMask1.depthBuffer);
        _allWaterRenderers.Render();
        
        _allRocksRenderers.Render();
        RenderCam.Render();

        RenderTexture temp0 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear,
            (int)_localSettings.AntiAliasingLevel);

        RenderTexture temp1 = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear,
            (int)_localSettings.AntiAliasingLevel);
        
        Graphics.Blit(result.ChannelRGBAMask1, temp0);

        // Combined render of the terrain, the trees and every group into both masks at once,
        // sharing the first mask's depth buffer.
        _terrainCopyForRender.drawHeightmap = true;
        _terrainCopyForRender.drawTreesAndFoliage = true;
        RenderCam.SetTargetBuffers(new[] { result.ChannelRGBAMask1.colorBuffer, result.ChannelRGBAMask2.colorBuffer}, result.ChannelRGBAMask1.depthBuffer);
        _allWaterRenderers.Render();
        _allBuildingsRenderers.Render();
        _allPassageObjectsRenderers.Render();
        _allRocksRenderers.Render();
        RenderCam.Render();

        // Bake pass 10 combines the kept pre-combined copy with all four masks, and its output
        // replaces the first mask. Pass 11 then reprocesses the second mask through temp0.
        RenderMapBake.SetTexture("_ChannelRGBAMask1", result.ChannelRGBAMask1);
        RenderMapBake.SetTexture("_ChannelRGBAMask2", result.ChannelRGBAMask2);
        RenderMapBake.SetTexture("_ChannelRGBAMaskBuldingsRocks", result.ChannelRGBAMaskBuldingsRocks);
        RenderMapBake.SetTexture("_ChannelRGBAMaskTrees", result.ChannelRGBAMaskTrees);
        Graphics.Blit(temp0, temp1, RenderMapBake, 10);

        Graphics.Blit(temp1, result.ChannelRGBAMask1);

        Graphics.Blit(result.ChannelRGBAMask2, temp0);
        Graphics.Blit(temp0, result.ChannelRGBAMask2, RenderMapBake, 11);

        // The trees and buildings-rocks masks are inputs to pass 10 only, so they are released
        // here.
        ReleaseAndDestroyTemporaryRenderTexture(temp1);
        ReleaseAndDestroyTemporaryRenderTexture(temp0);
        ReleaseAndDestroyTemporaryRenderTexture(result.ChannelRGBAMaskTrees);
        ReleaseAndDestroyTemporaryRenderTexture(result.ChannelRGBAMaskBuldingsRocks);

        return result;
    }

    /// <summary>
    /// Renders the full scene in colour mode (_RenderMapMask 0) into an sRGB target with the
    /// configured anti-aliasing, then post-processes it in place.
    /// </summary>
    private MainColorDepthPassResult MainColorDepthPass( List<Material> treeMaterials)
    {
        MainColorDepthPassResult result = new MainColorDepthPassResult();
        Shader.SetGlobalInt("_RenderMapMask", 0);

        _allBuildingsRenderers.SetColorForMaterials("_RenderMapBuildingsLightColor", _localSettings.BuildingsLightColor);
        _allBuildingsRenderers.SetFloatForMaterials("_RenderMapBuildingsMetallic", _localSettings.BuildingsMetallic);

        result.MainColor = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB,
            (int)_localSettings.AntiAliasingLevel);

        RenderCam.SetTargetBuffers(result.MainColor.colorBuffer, result.MainColor.depthBuffer);

        _terrainCopyForRender.drawHeightmap = true;
        _terrainCopyForRender.drawTreesAndFoliage = true;
        _allWaterRenderers.Render();
        _allPassageObjectsRenderers.Render();
        _allBuildingsRenderers.Render();
        _allRocksRenderers.Render();
        RenderCam.Render();
        // Detaches the camera from the target before post-processing reads and rewrites it.
        RenderCam.targetTexture = null;
        PostProcessRenderTexture(RenderCam, result.MainColor);

        return result;
    }

    /// <summary>
    /// Binds the outline, shore, mask, colour and wave inputs, runs bake pass 9 from the main
    /// colour into a temporary, then copies back with pass 0, so the main colour texture ends up
    /// holding the composed map. The noise texture loaded from Resources is unloaded afterwards.
    /// </summary>
    private void CompositionPass(ChannelRGBAMasks rgbaMasks, MainColorDepthPassResult mainColorPassResult,
        WaterGaussianBlurPassResult waterGaussianBlurResult, FinalOutlinesPassResult finalOutlinesPassResult,
        BuildingsRocksColorPassResult buildingsRocksColorPassResult, OutlineFloodPassResult outlineFloodPassResult)
    {
        RenderTexture temp = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB, 1);

        Texture2D waveDisplace = UnityEngine.Resources.Load<Texture2D>("CloudNoise1");
        RenderMapBake.SetTexture("_WaveDisplacement", waveDisplace);
        RenderMapBake.SetTexture("_ChannelRGBAoutlines1", finalOutlinesPassResult.ChannelRGBAoutlines1);
        RenderMapBake.SetTexture("_ChannelRGBAoutlines2", finalOutlinesPassResult.ChannelRGBAoutlines2);
        RenderMapBake.SetTexture("_BuildingsRocksColor", buildingsRocksColorPassResult.BuildingsRocksColor);

        RenderMapBake.SetColor("_WaterOutlineColor", _localSettings.WaterOutlineColor);
        RenderMapBake.SetColor("_TreeOutlineColor", _localSettings.TreeOutlineColor);
        RenderMapBake.SetColor("_BuildingsOutlineColor", _localSettings.BuildingsOutlineColor);
        RenderMapBake.SetColor("_RocksOutlineColor", _localSettings.RocksOutlineColor);
        RenderMapBake.SetColor("_PassageObjectsOutlineColor", _localSettings.PassageObjectsOutlineColor);
        RenderMapBake.SetFloat("_WaterShoreWave1Pos", _localSettings.WaterShoreWave1Pos);
        RenderMapBake.SetFloat("_WaterShoreWave1InBlend", _localSettings.WaterShoreWave1InBlend);
        RenderMapBake.SetFloat("_WaterShoreWave1OutBlend", _localSettings.WaterShoreWave1OutBlend);
        RenderMapBake.SetFloat("_WaterShoreWaveStepDistance", _localSettings.WaterShoreWaveStepDistance);
        RenderMapBake.SetFloat("_WaterShoreWaveStepProgression", _localSettings.WaterShoreWaveStepProgression);
        RenderMapBake.SetColor("_WaterShoreColor", _localSettings.WaterShoreColor);
        RenderMapBake.SetColor("_WaterShoreWaveColor", _localSettings.WaterShoreWaveColor);
        RenderMapBake.SetTexture("_WaterShore", waterGaussianBlurResult.ChannelRGBAWaterGaussianBlur);

        RenderMapBake.SetTexture("_ChannelRGBAMask1", rgbaMasks.ChannelRGBAMask1);
        RenderMapBake.SetTexture("_ChannelRGBAMask2", rgbaMasks.ChannelRGBAMask2);
        RenderMapBake.SetTexture("_MainDepth", mainColorPassResult.MainDepth);

        Graphics.Blit(mainColorPassResult.MainColor, temp, RenderMapBake, 9);
        Graphics.Blit(temp, mainColorPassResult.MainColor, RenderMapBake, 0);

        ReleaseAndDestroyTemporaryRenderTexture(temp);
        UnityEngine.Resources.UnloadAsset(waveDisplace);
    }
    
    /// <summary>
    /// Renders only buildings and rocks in colour mode, with the terrain heightmap and trees off,
    /// into a target of its own, and post-processes it.
    /// </summary>
    private BuildingsRocksColorPassResult BuildingsRocksColorPass()
    {
        BuildingsRocksColorPassResult result = new BuildingsRocksColorPassResult();

        _terrainCopyForRender.materialTemplate = RenderMapTerrain;
        Shader.SetGlobalInt("_RenderMapMask", 0);

        result.BuildingsRocksColor = GetCreateTemporaryRenderTexture((int)_localSettings.RenderResolution,
            (int)_localSettings.RenderResolution, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB,
            (int)_localSettings.AntiAliasingLevel);
        
        _terrainCopyForRender.drawHeightmap = false;
        _terrainCopyForRender.drawTreesAndFoliage = false;
        RenderCam.targetTexture = result.BuildingsRocksColor;
        _allBuildingsRenderers.Render();
        _allRocksRenderers.Render();

        RenderCam.Render();
        RenderCam.targetTexture = null;
        PostProcessRenderTexture(RenderCam, result.BuildingsRocksColor);

        return result;
    }

    /// <summary>
    /// Consumes the transforms' hasChanged flags and raises the refresh flag when either corner has
    /// moved since the last check.
    /// </summary>
    private void CheckCornerBounds(Transform cornerDownLeftTransform, Transform cornerUpRightTransform)
    {
        if (cornerDownLeftTransform != null && cornerUpRightTransform != null)
        {
            if (cornerDownLeftTransform.hasChanged)
            {
                cornerDownLeftTransform.hasChanged = false;
                _sceneRenderRefreshNeeded = true;
            }
            if (cornerUpRightTransform.hasChanged)
            {
                cornerUpRightTransform.hasChanged = false;
                _sceneRenderRefreshNeeded = true;
            }
        }
    }

    /// <summary>
    /// Refreshes the corners from the transforms if both exist, truncating toward zero (10.7
    /// becomes 10, -3.2 becomes -3). It then swaps components so the down-left corner holds the
    /// minimum on each axis: down-left (50, 0) with up-right (10, 40) becomes (10, 0) and (50, 40).
    /// </summary>
    private void SetCornerBounds()
    {
        CheckCornerBounds(_cornerDownLeftTransform, _cornerUpRightTransform);
        if (_cornerDownLeftTransform != null && _cornerUpRightTransform != null)
        {
            //taking int to all suppress terrain warnings
            _localSettings.CornerDownLeft = new Vector2Int((int) _cornerDownLeftTransform.position.x,
                (int) _cornerDownLeftTransform.position.z);
            _localSettings.CornerUpRight = new Vector2Int((int) _cornerUpRightTransform.position.x,
                (int) _cornerUpRightTransform.position.z);
        }

        if (_localSettings.CornerUpRight.x < _localSettings.CornerDownLeft.x)
        {
            // Vector2 is a value type, so temp keeps the old up-right values while the fields are
            // overwritten.
            Vector2 temp = _localSettings.CornerUpRight;
            _localSettings.CornerUpRight.x = _localSettings.CornerDownLeft.x;
            _localSettings.CornerDownLeft.x = temp.x;
        }
        if (_localSettings.CornerDownLeft.y > _localSettings.CornerUpRight.y)
        {
            Vector2 temp = _localSettings.CornerUpRight;
            _localSettings.CornerUpRight.y = _localSettings.CornerDownLeft.y;
            _localSettings.CornerDownLeft.y = temp.y;
        }
    }


    /// <summary>
    /// Rebuilds the content only when needed, then always runs the parchment step. On failure it
    /// destroys the created objects, raises OnRenderFinished and rethrows.
    /// </summary>
    public void Render(bool forceRefresh = false)
    {
        if (forceRefresh)
        {
            _sceneRenderRefreshNeeded = true;
        }
        try
        {
            RenderStarted();
            if (_sceneRenderRefreshNeeded)
            {
                RenderContent();
            }
            RenderParchmentWithContent();
        }
        catch (Exception exception)
        {
            ClearCreatedObjectsInScene(checkForCamera: true);
            RenderFinished();
            throw exception;
        }
    }

    /// <summary>
    /// Releases both textures without adjusting the VRAM count.
    /// </summary>
    public void ReleaseMapTextures()
    {
        ReleaseAndDestroyTemporaryRenderTexture(_mapTexture, recalculateVramUsage: false);
        ReleaseAndDestroyTemporaryRenderTexture(RenderMapResultColor, recalculateVramUsage: false);
    }

    private void ProgressUpdate(float newProgressValue, string text)
    {
        CurrentProgress = newProgressValue;
        if (OnProgressUpdated != null)
        {
            OnProgressUpdated(CurrentProgress, text);
        }
    }

    /// <summary>
    /// Resetting progress to 0 is what RenderParchmentWithContent treats as the mark of a
    /// standalone call.
    /// </summary>
    private void RenderFinished()
    {
        CurrentProgress = 0f;
        if (OnRenderFinished != null)
        {
            OnRenderFinished();
        }
    }

    private void RenderStarted()
    {
        if (OnRenderStarted != null)
        {
            OnRenderStarted();
        }
    }

    private void SetQualitySettings()
    {
        
    }

    /// <summary>
    /// Full content rebuild. It saves and overrides the quality settings, sets global shader
    /// values, gathers the renderer groups and prepares a terrain copy. It then runs the pass
    /// chain, keeps the composed colour as RenderMapResultColor, and finally cleans up and restores
    /// the scene.
    /// </summary>
    private void RenderContent()
    {
        ProgressUpdate(0f, "Rendering map...");
        _currentRenderTextureVRAMusage = 0;
        _maxRenderTextureVRAMusage = 0;
        // Corner positions are refreshed before the camera is first created through RenderCam
        // below.
        SetCornerBounds();

        QualitySettingsSet qualitySettingsSet = new QualitySettingsSet();
        qualitySettingsSet.SaveCurrentSettings();

        // A lodBias of 60 keeps high-detail LODs in use at the camera's distance.
        qualitySettingsSet.SetSettings(60f, (int)_localSettings.AntiAliasingLevel);

        Quaternion mainLightRotation = Quaternion.Euler(_localSettings.LightDirection);
        Quaternion treeLightRotation = Quaternion.Euler(_localSettings.TreeLightDirection);
        Quaternion mapRotation = Quaternion.Euler(0f, (int) _localSettings.RenderRotation, 0f);
        // Each light direction is -forward rotated by the configured Euler angles and then by the
        // map yaw, so lighting turns with the map. LightDirection (90, 0, 0) at rotation 0 gives
        // (0, 1, 0).
        Shader.SetGlobalVector("_RenderMapLightDirection", mapRotation * mainLightRotation * -Vector3.forward);
        Shader.SetGlobalVector("_RenderMapTreeLightDirection", mapRotation * treeLightRotation * -Vector3.forward);
        Shader.SetGlobalColor("_RenderMapLightColor", _localSettings.LightColor);
        Shader.SetGlobalColor("_RenderMapAmbientColor", _localSettings.AmbientColor);
        Shader.SetGlobalColor("_RenderMapTreeColorOverlay", _localSettings.TreeColorOverlay);

        Vector2 renderSize = GetRenderSize(_localSettings);
        float maxRenderSize = Mathf.Max(renderSize.x, renderSize.y);
        float sizeScale = 0.5f;
        // With RenderResolution 2048 and a larger side of 4000 units, both factors are 1; their
        // product goes to _RenderMapGlobalScale.
        float resolutionScale = (int)_localSettings.RenderResolution * 1f / ReferenceResolution;
        float globalScale = Mathf.Lerp(1f, (ReferenceRenderSize / maxRenderSize), sizeScale);

        Shader.SetGlobalFloat("_RenderMapGlobalScale", resolutionScale * globalScale);
        Shader.SetGlobalFloat("_RenderMapResolutionScale", resolutionScale);

        ProgressUpdate(0.15f, "Gathering all renderers...");
        //first any mesh renderer in the scene. This is done before setting up any other renderer
        //so it's impossible for those extra renderers to be part of this master renderers list
        List<MeshRenderer> allMeshRenderers = GatherAllMeshRenderers(false);

        ProgressUpdate(0.2f, "Gathering water objects...");
        //get all renderers in specific layers
        _allWaterRenderers = new RenderersToRender("Hidden/RenderMap/Water", 100, RenderCam, Layers.Terrain);
        _allWaterRenderers.Renderers = GatherAllWaterRenderers(allMeshRenderers, false);

        //now gather renderers that are in static containers
        ProgressUpdate(0.25f, "Gathering buildings objects...");
        _allBuildingsRenderers = new RenderersToRender("Hidden/RenderMap/Buildings", 15000, RenderCam, Layers.Terrain);
        _allBuildingsRenderers.Renderers = GatherAllRenderersFromContainers(BuildingsToRender, false);
        ProgressUpdate(0.3f, "Gathering passages objects...");
        _allPassageObjectsRenderers = new RenderersToRender("Hidden/RenderMap/PassageObjects", 2000, RenderCam, Layers.Terrain);
        _allPassageObjectsRenderers.Renderers = GatherAllRenderersFromContainers(PassageObjectsToRender, false);
        ProgressUpdate(0.35f, "Gathering rocks objects...");
        _allRocksRenderers = new RenderersToRender("Hidden/RenderMap/Rocks", 1000, RenderCam, Layers.Terrain);
        _allRocksRenderers.Renderers = GatherAllRenderersFromContainers(RocksToRender, includeDisabled: false);

        //create a temporary terrain for render
        ProgressUpdate(0.4f, "Converting terrain...");
        // The scene must contain an object tagged MainTerrain. If none exists,
        // FindGameObjectWithTag returns null, this line throws, and Render's handler cleans up.
        Terrain origTerrain = GameObject.FindGameObjectWithTag("MainTerrain").GetComponent<Terrain>();
        bool origTerrainEnabled = origTerrain.enabled;
        // The original terrain is disabled and moved to layer 0 so that only the copy renders;
        // both are restored at the end.
        origTerrain.enabled = false;
        int origTerrainLayer = origTerrain.gameObject.layer;
        origTerrain.gameObject.layer = 0;
        TerrainData origData = origTerrain.terrainData;

        _terrainCopyForRender = GetTerrainConvertedCopy(origTerrain, shaderName: "Hidden/RenderMap/Black");
        TerrainData terrainData = _terrainCopyForRender.terrainData;

        ConvertSplatPrototypes(terrainData);

        ProgressUpdate(0.45f, "Converting tree prototypes...");
        // Detail prototypes are removed so no grass or detail meshes render.
        terrainData.detailPrototypes = new DetailPrototype[0];

        // RefreshPrototypes follows so the terrain picks up the replaced prototypes.
        _instantiatedPrototypes = ConvertTreePrototypes(terrainData, out List<Material> treeMaterials);
        terrainData.RefreshPrototypes();



        SetMaterialRenderRect(RenderMapBake, Vector2.zero);

        // The post-processing component lives on the render camera and is destroyed with it; its
        // profile is loaded from Resources.
        _postprocess = RenderCam.gameObject.AddComponent<PostProcessingBehaviour>();
        _postprocess.Profile = UnityEngine.Resources.Load<PostProcessingProfile>("RenderMapPostProcess");
        _postprocess.enabled = false;

        QualitySettings.antiAliasing = (int)_localSettings.AntiAliasingLevel;

        RenderCam.cullingMask = LayerMasks.Terrain;
        ProgressUpdate(0.5f, "RGBA masks pass...");
        // The mask pass uses the black terrain material and mask mode 1; the colour material is
        // restored afterwards for the main colour pass.
        _terrainCopyForRender.materialTemplate = RenderMapTerrainBlack;
        Shader.SetGlobalInt("_RenderMapMask", 1);
        ChannelRGBAMasks rgbaMasks = RGBAMasksPass();
        _terrainCopyForRender.materialTemplate = RenderMapTerrain;

        ProgressUpdate(0.6f, "Main color pass...");
        // Materials created by the mask pass's draws receive the group colours here.
        _allBuildingsRenderers.SetColorForMaterials("_Color", _localSettings.BuildingsColor);
        _allWaterRenderers.SetColorForMaterials("_Color", _localSettings.WaterColor);
        _allRocksRenderers.SetColorForMaterials("_Color", _localSettings.RocksColor);
        _allPassageObjectsRenderers.SetColorForMaterials("_Color", _localSettings.PassageObjectsColor);

        RenderMapTerrain.SetColor("_Color", _localSettings.TerrainColor);

        MainColorDepthPassResult mainColor = MainColorDepthPass(treeMaterials);

        // Mask mode and the black material are put back for the remaining work;
        // BuildingsRocksColorPass sets colour mode and the terrain material itself.
        _terrainCopyForRender.materialTemplate = RenderMapTerrainBlack;
        Shader.SetGlobalInt("_RenderMapMask", 1);

        ProgressUpdate(0.65f, "Outline flood pass...");
        OutlineFloodPassResult floodPassResult = OutlineFloodPass(rgbaMasks, mainColor);

        ProgressUpdate(0.7f, "Water blur pass...");
        WaterGaussianBlurPassResult waterGaussianBlurPassResult = WaterGaussianBlurPass(floodPassResult);

        ProgressUpdate(0.75f, "Outlines blur pass...");
        // After this call floodPassResult holds released textures; the composition receives it but
        // binds none of them.
        OutlineBlurPassResult outlineBlurPassResult = OutlineBlurPass(floodPassResult);

        ProgressUpdate(0.8f, "Final outlines pass...");
        FinalOutlinesPassResult finalOutlinesPassResult = FinalOutlinesPass(rgbaMasks, outlineBlurPassResult);

        ProgressUpdate(0.85f, "Buldings & rocks color pass...");
        BuildingsRocksColorPassResult buildingsRocksColorPassResult = BuildingsRocksColorPass();

        ProgressUpdate(0.9f, "Composition pass...");
        CompositionPass(rgbaMasks, mainColor, waterGaussianBlurPassResult,
            finalOutlinesPassResult, buildingsRocksColorPassResult, floodPassResult);

        ProgressUpdate(0.95f, "Cleaning...");

        RenderTexture.active = null;

        ReleaseAndDestroyTemporaryRenderTexture(finalOutlinesPassResult.ChannelRGBAoutlines1);
        ReleaseAndDestroyTemporaryRenderTexture(finalOutlinesPassResult.ChannelRGBAoutlines2);

        ReleaseAndDestroyTemporaryRenderTexture(rgbaMasks.ChannelRGBAMask1);
        ReleaseAndDestroyTemporaryRenderTexture(rgbaMasks.ChannelRGBAMask2);

        ReleaseAndDestroyTemporaryRenderTexture(buildingsRocksColorPassResult.BuildingsRocksColor);
        ReleaseAndDestroyTemporaryRenderTexture(waterGaussianBlurPassResult.ChannelRGBAWaterGaussianBlur);

        // The previous map texture and result colour are freed. The composed main colour texture
        // is kept as the new RenderMapResultColor and stays in the VRAM count.
        if (_mapTexture != null)
        {
            RenderTexture.ReleaseTemporary(_mapTexture);
            UnityEngine.Object.DestroyImmediate(_mapTexture);
        }
        ReleaseAndDestroyTemporaryRenderTexture(RenderMapResultColor);
        RenderMapResultColor = mainColor.MainColor;

        // Destroys the camera and the terrain copy; the parchment step creates a new camera
        // through RenderCam to get its viewport rect.
        ClearCreatedObjectsInScene(checkForCamera: true);

        if (origTerrain.enabled != origTerrainEnabled)
        {
            origTerrain.enabled = origTerrainEnabled;
        }
        origTerrain.gameObject.layer = origTerrainLayer;

        qualitySettingsSet.RestorePreviousSettings();

        // Cleared only after a run with no exception, so a failed run is retried on the next
        // Render.
        _sceneRenderRefreshNeeded = false;
    }


    private static bool IsRendererOddNegativeScale(Renderer renderer)
    {
        bool negativeFlip = false;

        var scale = renderer.transform.lossyScale;

        if (scale.x < 0f)
        {
            negativeFlip = !negativeFlip;
        }

        if (scale.y < 0f)
        {
            negativeFlip = !negativeFlip;
        }

        if (scale.z < 0f)
        {
            negativeFlip = !negativeFlip;
        }

        return negativeFlip;
    }

    /// <summary>
    /// Copies the parchment-framed map; it throws through MapTexture if nothing has been rendered.
    /// </summary>
    public Texture2D CreateTexture2D()
    {
        return CreateTexture2D(MapTexture);
    }

    /// <summary>
    /// Reads a square of RenderResolution pixels from renderTex into a linear ARGB32 texture
    /// without mipmaps. For an A, R, G or B mask it copies that channel into red, green and blue
    /// and leaves alpha, so pixel (10, 20, 30, 40) with mask A becomes (40, 40, 40, 40). RGBA and
    /// None return the pixels unchanged, and the previous active target is restored.
    /// </summary>
    public Texture2D CreateTexture2D(RenderTexture renderTex, ColorMask colorMask = ColorMask.RGBA)
    {
        if (renderTex == null)
        {
            throw new Exception("Unable to create Texture2D, renderTex is null!");
        }
        RenderTexture temp = RenderTexture.active;
        RenderTexture.active = renderTex;
        Texture2D tex = new Texture2D((int) _localSettings.RenderResolution, (int) _localSettings.RenderResolution,
            TextureFormat.ARGB32, false, true);
        tex.ReadPixels(
            new Rect(0, 0, (int) _localSettings.RenderResolution, (int) _localSettings.RenderResolution),
            0, 0, recalculateMipMaps: false);
        if (colorMask != ColorMask.RGBA && colorMask != ColorMask.None)
        {
            Color32[] colorToModify = tex.GetPixels32();
            if (colorMask == ColorMask.A)
            {
                for (int j = 0; j < colorToModify.Length; j++)
                {
                    colorToModify[j].r = colorToModify[j].a;
                    colorToModify[j].g = colorToModify[j].a;
                    colorToModify[j].b = colorToModify[j].a;
                }
            }
            else if (colorMask == ColorMask.R)
            {
                for (int j = 0; j < colorToModify.Length; j++)
                {
                    colorToModify[j].r = colorToModify[j].r;
                    colorToModify[j].g = colorToModify[j].r;
                    colorToModify[j].b = colorToModify[j].r;
                }
            }
            else if (colorMask == ColorMask.G)
            {
                for (int j = 0; j < colorToModify.Length; j++)
                {
                    colorToModify[j].r = colorToModify[j].g;
                    colorToModify[j].g = colorToModify[j].g;
                    colorToModify[j].b = colorToModify[j].g;
                }
            }
            else if (colorMask == ColorMask.B)
            {
                for (int j = 0; j < colorToModify.Length; j++)
                {
                    colorToModify[j].r = colorToModify[j].b;
                    colorToModify[j].g = colorToModify[j].b;
                    colorToModify[j].b = colorToModify[j].b;
                }
            }
            tex.SetPixels32(colorToModify);
        }
        tex.Apply(false);
        RenderTexture.active = temp;
        return tex;
    }

    /// <summary>
    /// Frames RenderMapResultColor with a parchment generator and stores the result as _mapTexture.
    /// A CurrentProgress of 0 marks a standalone call, which resets the peak VRAM count and raises
    /// OnRenderStarted. The generator is reused, with its settings recopied each time so rose
    /// changes apply, and it receives the current camera viewport rect, which also becomes
    /// LastCameraRenderRect.
    /// </summary>
    public void RenderParchmentWithContent()
    {
        try
        {
            if (CurrentProgress == 0f)
            {
                _maxRenderTextureVRAMusage = 0;
                RenderStarted();
            }

            SetCornerBounds();
            if (_parchmentGenerator != null)
            {
                _parchmentGenerator.ReleaseTexture();
            }
            else
            {
                _parchmentGenerator = new ParchmentGenerator(_localParchmentSettings);
            }
            _localParchmentSettings.CopyTo(_parchmentGenerator.LocalSettings);

            LastCameraRenderRect = RenderCam.rect;

            _parchmentGenerator.LocalSettings.RenderRect = LastCameraRenderRect;
            _parchmentGenerator.LocalSettings.RenderResolution = _localSettings.RenderResolution;
            _parchmentGenerator.GeneratorMaterial.SetTexture("_ContentTexture", RenderMapResultColor);
            _parchmentGenerator.Render();
            // The previous map texture is freed before a new temporary is taken with the
            // generator's descriptor but with sRGB off; the generator's own texture is released
            // after the copy.
            if (_mapTexture != null)
            {
                RenderTexture.ReleaseTemporary(_mapTexture);
                UnityEngine.Object.DestroyImmediate(_mapTexture);
            }
            RenderTextureDescriptor desc = _parchmentGenerator.MainTexture.descriptor;
            desc.sRGB = false;
            _mapTexture = RenderTexture.GetTemporary(desc);
            Graphics.Blit(_parchmentGenerator.MainTexture, _mapTexture, RenderMapBake, 0);
            _parchmentGenerator.ReleaseTexture();

            ClearCreatedObjectsInScene(checkForCamera: true);

            RenderFinished();
        }
        catch (Exception exception)
        {
            // On failure, created objects are destroyed and the exception is rethrown without
            // raising OnRenderFinished; when this is called from Render, Render's own handler
            // raises it.
            ClearCreatedObjectsInScene(checkForCamera: true);
            throw exception;
        }
    }

    /// <summary>
    /// Matches the camera setup. Both branches equal renderSize.y / 2 for a non-zero x, so (400,
    /// 200) gives 100.
    /// </summary>
    public static float GetOrtographicSize(Vector2 renderSize)
    {
        float orthographicSize = renderSize.y / 2f;
        if (renderSize.x > renderSize.y)
        {
            orthographicSize = renderSize.x / 2f * (renderSize.y * 1f / renderSize.x);
        }
        return orthographicSize;
    }

    /// <summary>
    /// Letterboxes the viewport. (400, 200) gives height 0.5 at y 0.25, (200, 400) gives width 0.5
    /// at x 0.25, and a square leaves rect as given.
    /// </summary>
    public static Rect GetCamRect(Rect rect, Vector2 renderSize)
    {
        if (renderSize.x > renderSize.y)
        {
            rect.height = renderSize.y * 1f / renderSize.x;
            rect.y = 0.5f - rect.height / 2f;
        }
        else if (renderSize.x < renderSize.y)
        {
            rect.width = renderSize.x * 1f / renderSize.y;
            rect.x = 0.5f - rect.width / 2f;
        }
        return rect;
    }

    /// <summary>
    /// Centre of the corner rectangle on x and z, at RenderYPosition. Corners (0, 0) and (400, 200)
    /// give (200, RenderYPosition, 100).
    /// </summary>
    public static Vector3 GetCamPos(RenderMapSettings settings)
    {
        Vector2 renderSize = GetRenderSize(settings);

        float posX = settings.CornerDownLeft.x + renderSize.x / 2f;
        float posY = settings.CornerDownLeft.y + renderSize.y / 2f;
        return new Vector3 {x = posX, z = posY, y = settings.RenderYPosition};
    }

    /// <summary>
    /// Renders terrain depth from directly above with its own camera into a 32-bit depth target of
    /// HeightmapRenderResolution, encodes it, runs bake pass 12 and reads the result back. The red
    /// channel's minimum and maximum then drive bake pass 13, which writes the WorldHeightmap
    /// resource into _mapTexture. Passage objects from both passage lists are drawn along with the
    /// terrain copy, which includes trees only when HeightmapDrawTrees is set.
    /// </summary>
    public void RenderHeightMap(string name)
    {
        RenderStarted();
        ProgressUpdate(0f, "Preparing data...");
        int renderResolution = (int)_localSettings.HeightmapRenderResolution;
        QualitySettingsSet qualitySettingsSet = new QualitySettingsSet();
        qualitySettingsSet.SaveCurrentSettings();

        qualitySettingsSet.SetSettings(60f, (int) _localSettings.AntiAliasingLevel);

        RenderTexture temp = GetCreateTemporaryRenderTexture(renderResolution,
            renderResolution, 32, RenderTextureFormat.Depth, RenderTextureReadWrite.Linear, 1);
        temp.wrapMode = TextureWrapMode.Clamp;
        const HideFlags flags = HideFlags.DontSave;
        GameObject camObject = new GameObject("HeightCam") {hideFlags = flags};
        Camera cam = camObject.AddComponent<Camera>();
        cam.enabled = true;
        cam.depthTextureMode = DepthTextureMode.Depth;
        cam.targetTexture = temp;
        cam.transform.localScale.Set(1f, 1f, 1f);
        // The heightmap camera always uses rotation 0; any other rotation setting only produces a
        // warning.
        if (_localSettings.RenderRotation != RenderMapSettings.RotationOptions.Degree0)
        {
            Debug.LogWarning("Warning: Rendering heightmap with RenderRotation other than 0");
        }

        cam.transform.eulerAngles = new Vector3(90f, 0f, 0f);
        cam.farClipPlane = _localSettings.RenderDistance;
        cam.nearClipPlane = 1;
        cam.orthographic = true;
        cam.renderingPath = RenderingPath.Forward;
        cam.useOcclusionCulling = false;
        cam.allowHDR = true;
        cam.targetDisplay = 0;
        cam.depth = -1f;
        cam.depthTextureMode = DepthTextureMode.DepthNormals;
        cam.cullingMask = LayerMasks.Terrain;
        Vector2 renderSize = GetRenderSize(_localSettings);
        cam.transform.position = GetCamPos(_localSettings);
        cam.orthographicSize = GetOrtographicSize(renderSize);
        cam.rect = GetCamRect(cam.rect, renderSize);
        
        Terrain origTerrain = GameObject.FindGameObjectWithTag("MainTerrain").GetComponent<Terrain>();
        bool origTerrainEnabled = origTerrain.enabled;
        origTerrain.enabled = false;
        int origTerrainLayer = origTerrain.gameObject.layer;
        origTerrain.gameObject.layer = 0;

        // The copy is stored in the field so that ClearCreatedObjectsInScene destroys it.
        Terrain terrainCopyForRender = GetTerrainConvertedCopy(origTerrain, shaderName: "Hidden/RenderMap/Black");
        this._terrainCopyForRender = terrainCopyForRender;
        terrainCopyForRender.drawTreesAndFoliage = _localSettings.HeightmapDrawTrees;

        RenderersToRender _passageObjects = new RenderersToRender("Hidden/RenderMap/PassageObjects", 2000, cam, Layers.Terrain);
        _passageObjects.Renderers = GatherAllRenderersFromContainers(PassageObjectsToRender, false);
        _passageObjects.Renderers.AddRange(GatherAllRenderersFromContainers(HeightmapPassageObjectsToRender, false));

        ProgressUpdate(0.1f, "Rendering...");
        _passageObjects.Render();
        cam.Render();
        cam.targetTexture = null;

        int floatsInArray = renderResolution * renderResolution;

        Material fillMat = new Material(Shader.Find("Hidden/RenderMap/RenderMapBake"));
        WorldHeightmapSettings settings = ScriptableObject.CreateInstance<WorldHeightmapSettings>();
        settings.OffsetScale = WorldHeightmap.GetOffsetScale(_localSettings);
        settings.HeightInfo = WorldHeightmap.GetHeightInfo(_localSettings);
        WorldHeightmap.SetShaderParameters(settings, null);
        // World units per pixel. An orthographic size of 1000 at 2048 pixels gives 2000 / 2048,
        // about 0.98.
        float pixelWorldSize = cam.orthographicSize * 2f / renderResolution;
        fillMat.SetFloat("_WorldHeightMap_PixelWorldSize", pixelWorldSize);

        RenderTexture channel1Temp = GetCreateTemporaryRenderTexture(renderResolution,
            renderResolution, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear, 1);
        channel1Temp.filterMode = FilterMode.Point;
        channel1Temp.wrapMode = TextureWrapMode.Clamp;
        // Depth is encoded into an 8-bit RGBA target with point filtering and clamping, so
        // neighbouring encoded values are not blended when sampled.
        Graphics.Blit(temp, channel1Temp, new Material(Shader.Find("EncodeFloat/EncodeToFloat")), 0);

        ReleaseAndDestroyTemporaryRenderTexture(temp);

        RenderTexture columnPass = GetCreateTemporaryRenderTexture(renderResolution,
                renderResolution, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear, 1);
        columnPass.filterMode = FilterMode.Point;
        columnPass.wrapMode = TextureWrapMode.Clamp;
        Graphics.Blit(channel1Temp, columnPass, fillMat, 12);
        
        ReleaseAndDestroyTemporaryRenderTexture(channel1Temp);

        // The readback from columnPass gives the CPU-side pixels whose red channel is scanned
        // below.
        Texture2D channel1Final = new Texture2D(renderResolution, renderResolution, TextureFormat.RGBAHalf, false, true);
        RenderTexture.active = columnPass;
        channel1Final.ReadPixels(new Rect(0, 0, renderResolution, renderResolution), 0, 0);
        RenderTexture.active = null;
        channel1Final.Apply();
        
        ReleaseAndDestroyTemporaryRenderTexture(columnPass);

        Texture2D worldHeightmapTex = new Texture2D(renderResolution, renderResolution, TextureFormat.RGHalf, false, true);
        worldHeightmapTex.filterMode = FilterMode.Bilinear;
        Color[] channel1Colors = channel1Final.GetPixels();
        worldHeightmapTex.SetPixels(channel1Colors);
        worldHeightmapTex.Apply();
        ProgressUpdate(0.95f, "Finishing...");
        Texture2D worldHeightmapOriginalTex = UnityEngine.Resources.Load<Texture2D>("WorldHeightmap");
        WorldHeightmap.SetShaderParameters(settings, worldHeightmapOriginalTex);

        // Scans the red channel for its extremes, starting from a max of 0 and a min of 1. Reds of
        // 0.2 and 0.7 give a min of 0.2 and a max of 0.7.
        float maxHeightValue = 0f;
        float minHeightValue = 1f;
        for (int i = 0; i < channel1Colors.Length; i++)
        {
            if (channel1Colors[i].r > maxHeightValue)
            {
                maxHeightValue = channel1Colors[i].r;
            }

            if (channel1Colors[i].r < minHeightValue)
            {
                minHeightValue = channel1Colors[i].r;
            }
        }

        fillMat.SetVector("_WorldHeightMap_MinMaxValues", new Vector2(minHeightValue, maxHeightValue));
        if (_mapTexture != null)
        {
            RenderTexture.ReleaseTemporary(_mapTexture);
        }

        _mapTexture = RenderTexture.GetTemporary(renderResolution, renderResolution, 0,
            RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);

        if (!_mapTexture.IsCreated())
        {
            _mapTexture.Create();
        }
        // Bake pass 13 combines the WorldHeightmap resource with the min and max values and the
        // pixel size set on fillMat.
        Graphics.Blit(worldHeightmapOriginalTex, _mapTexture, fillMat, 13);

        // checkForCamera is false because this path does not create RenderCam, and with the check
        // on, the terrain copy would not be destroyed. The heightmap camera is destroyed
        // separately below.
        ClearCreatedObjectsInScene(checkForCamera: false);

        // Restores the original terrain's enabled state and layer, then the global quality
        // settings.
        if (origTerrain.enabled != origTerrainEnabled)
        {
            origTerrain.enabled = origTerrainEnabled;
        }

        origTerrain.gameObject.layer = origTerrainLayer;

        qualitySettingsSet.RestorePreviousSettings();

        UnityEngine.Object.DestroyImmediate(camObject);

        RenderFinished();
    }
}
