/*
 * Holds the renderer's tunable values as a ScriptableObject asset, with defaults for lighting,
 * render placement and resolution, blur, per-layer outline and fill colors, water shore waves,
 * anti-aliasing and the map's corner extents. CopyTo writes every value field onto another
 * instance, leaving the target's IsDirty and SettingsChanged untouched, so copying never carries
 * over change subscribers or the dirty flag.
 */
using UnityEngine;

/// <summary>
/// This class describes all configurable values to the renderer
/// RenderMap.cs is the implementation
/// </summary>

public class RenderMapSettings : ScriptableObject
{
    /// <summary>
    /// Takes no arguments, so a listener is told only that something changed, not which value.
    /// </summary>
    public delegate void SettingsChangeDelegate();

    /// <summary>
    /// The numeric values equal sample counts, so None is 1 rather than 0 and each step doubles the
    /// count.
    /// </summary>
    public enum AntiAliasingOptions
    {
        None = 1,
        AliasingX2 = 2,
        AliasingX4 = 4,
        AliasingX8 = 8
    }

    /// <summary>
    /// Each value is the angle in degrees, so casting to int gives the rotation directly.
    /// </summary>
    public enum RotationOptions
    {
        Degree0 = 0,
        Degree90 = 90,
        Degree180 = 180,
        Degree270 = 270
    }

    /// <summary>
    /// Color32 converts implicitly to Color by dividing each byte by 255, so 186 becomes about 0.73
    /// and alpha 255 becomes 1.
    /// </summary>
    public Color AmbientColor = new Color32(186, 186, 186, 255);
    public Color LightColor = new Color32(186, 186, 186, 255);
    public Vector3 LightDirection = new Vector3(25, 135, 180);
    public Vector3 TreeLightDirection = new Vector3(60, 135, 180);

    /// <summary>
    /// Has no initializer, so it defaults to the enum value 0, which is Degree0.
    /// </summary>
    public RotationOptions RenderRotation;
    public float RenderYPosition = 2000;

    public RenderResolutions RenderResolution = RenderResolutions.Resolution2048;
    public RenderResolutions HeightmapRenderResolution = RenderResolutions.Resolution2048;

    public float RenderDistance = 4000;
    public float MinTreeSize = 30;
    public bool HeightmapDrawTrees;

    public int OutlineIterations = 200;
    public int OutlineBlurIterations = 2;
    public float BlurStandardDeviation = 0.15f;
    public float BlurSize = 0.017f;
    public int BlurSamples = 8;

    public Color TerrainColor = new Color32(124, 119, 115, 255);

    public float TreeOutlineSize = 3;
    public float TreeOutlineSharpness = 2;
    public Color TreeOutlineColor = new Color32(56, 40, 29, 198);
    public Color TreeColorOverlay = new Color32(122, 106, 96, 255);

    public float BuildingsOutlineSize = 3;
    public float BuildingsOutlineSharpness = 3;
    public Color BuildingsOutlineColor = new Color32(23, 20, 19, 210);
    /// <summary>
    /// Leading zeros are still decimal in C#, so this is (51, 30, 17, 255).
    /// </summary>
    public Color BuildingsColor = new Color32(051, 030, 017, 255);
    public Color BuildingsLightColor = new Color32(186, 186, 186, 255);
    public float BuildingsMetallic = .5f;

    public float RocksOutlineSize = 3;
    public float RocksOutlineSharpness = 3;
    public Color RocksOutlineColor = new Color32(32, 32, 32, 255);
    public Color RocksColor = new Color32(47, 47, 44, 255);

    public float PassageObjectsOutlineSize = 3;
    public float PassageObjectsOutlineSharpness = 5;
    public Color PassageObjectsOutlineColor = new Color32(60, 50, 41, 234);
    public Color PassageObjectsColor = new Color32(47, 39, 26, 255);

    public float WaterOutlineSize = 4;
    /// <summary>
    /// Has no initializer and so starts at 0, unlike the other sharpness values.
    /// </summary>
    public float WaterOutlineSharpness;
    public Color WaterOutlineColor = new Color32(60, 60, 60, 255);
    public Color WaterColor = new Color32(51, 58, 77, 255);

    public Color WaterShoreWaveColor = new Color32(56, 63, 73, 163);
    /// <summary>
    /// Alpha is 0, so this color is fully transparent by default.
    /// </summary>
    public Color WaterShoreColor = new Color32(100, 109, 111, 00);

    public float WaterShoreWave1Pos = 0.92f;
    public float WaterShoreWave1InBlend = 0.012f;
    public float WaterShoreWave1OutBlend = 0.030f;

    public float WaterShoreWaveStepDistance = 0.04f;
    public float WaterShoreWaveStepProgression = 0.01f;

    public AntiAliasingOptions AntiAliasingLevel = AntiAliasingOptions.AliasingX4;

    /// <summary>
    /// Nothing in this class sets or clears this flag, and CopyTo does not copy it.
    /// </summary>
    public bool IsDirty;

    /// <summary>
    /// With CornerUpRight these default to a 4000 by 4000 square starting at the origin.
    /// </summary>
    public Vector2 CornerDownLeft = new Vector2(0, 0);
    public Vector2 CornerUpRight = new Vector2(4000, 4000);

    /// <summary>
    /// Public field that this class never invokes; CopyTo skips it, so the target keeps its own
    /// subscribers.
    /// </summary>
    public SettingsChangeDelegate SettingsChanged;

    /// <summary>
    /// Assigns each value field one by one; all of them are structs or enums, so the target gets
    /// its own values and later edits to either object do not affect the other. A null copyTo
    /// throws NullReferenceException on the first assignment, and any new setting must be added
    /// here or copies silently keep the target's old value.
    /// </summary>
    public void CopyTo(RenderMapSettings copyTo)
    {
        copyTo.AmbientColor = AmbientColor;
        copyTo.LightColor = LightColor;
        copyTo.LightDirection = LightDirection;
        copyTo.TreeLightDirection = TreeLightDirection;

        copyTo.RenderRotation = RenderRotation;
        copyTo.RenderYPosition = RenderYPosition;
        copyTo.RenderResolution = RenderResolution;
        copyTo.HeightmapRenderResolution = HeightmapRenderResolution;
        copyTo.HeightmapDrawTrees = HeightmapDrawTrees;

        copyTo.RenderDistance = RenderDistance;
        copyTo.MinTreeSize = MinTreeSize;

        copyTo.OutlineIterations = OutlineIterations;
        copyTo.OutlineBlurIterations = OutlineBlurIterations;
        copyTo.BlurStandardDeviation = BlurStandardDeviation;
        copyTo.BlurSize = BlurSize;
        copyTo.BlurSamples = BlurSamples;

        copyTo.TerrainColor = TerrainColor;

        copyTo.TreeOutlineSize = TreeOutlineSize;
        copyTo.TreeOutlineSharpness = TreeOutlineSharpness;
        copyTo.TreeOutlineColor = TreeOutlineColor;
        copyTo.TreeColorOverlay = TreeColorOverlay;
        copyTo.BuildingsOutlineSize = BuildingsOutlineSize;
        copyTo.BuildingsOutlineSharpness = BuildingsOutlineSharpness;
        copyTo.BuildingsOutlineColor = BuildingsOutlineColor;
        copyTo.BuildingsColor = BuildingsColor;
        copyTo.BuildingsLightColor = BuildingsLightColor;
        copyTo.BuildingsMetallic = BuildingsMetallic;
        copyTo.RocksOutlineSize = RocksOutlineSize;
        copyTo.RocksOutlineSharpness = RocksOutlineSharpness;
        copyTo.RocksOutlineColor = RocksOutlineColor;
        copyTo.RocksColor = RocksColor;
        copyTo.PassageObjectsOutlineSize = PassageObjectsOutlineSize;
        copyTo.PassageObjectsOutlineSharpness = PassageObjectsOutlineSharpness;
        copyTo.PassageObjectsOutlineColor = PassageObjectsOutlineColor;
        copyTo.PassageObjectsColor = PassageObjectsColor;
        copyTo.WaterOutlineSize = WaterOutlineSize;
        copyTo.WaterOutlineSharpness = WaterOutlineSharpness;
        copyTo.WaterOutlineColor = WaterOutlineColor;
        copyTo.WaterColor = WaterColor;
        copyTo.WaterShoreWaveColor = WaterShoreWaveColor;
        copyTo.WaterShoreColor = WaterShoreColor;
        copyTo.WaterShoreWave1Pos = WaterShoreWave1Pos;
        copyTo.WaterShoreWave1InBlend = WaterShoreWave1InBlend;
        copyTo.WaterShoreWave1OutBlend = WaterShoreWave1OutBlend;
        copyTo.WaterShoreWaveStepDistance = WaterShoreWaveStepDistance;
        copyTo.WaterShoreWaveStepProgression = WaterShoreWaveStepProgression;
        copyTo.AntiAliasingLevel = AntiAliasingLevel;

        copyTo.CornerDownLeft = CornerDownLeft;
        copyTo.CornerUpRight = CornerUpRight;
    }
}
