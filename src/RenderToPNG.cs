// *****************************************************************
// RenderToPNG *****************
// *****************************************************************
// This script is to be attached to a Camera that is to capture
// the scene into one PNG file per Update() while recording,
// or into a single PNG file on PrintScreen().
// *****************************************************************

using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Update also runs in the editor outside play mode, so frames can be written there while Record is
/// set.
/// </summary>
[ExecuteInEditMode]
public class RenderToPNG : MonoBehaviour
{
    /// <summary>
    /// A named capture size; Serializable lets Unity store a list of these values with the
    /// component.
    /// </summary>
    [System.Serializable]
    public struct Resolution
    {
        public int Width;
        public int Height;
        public string Name;
        public Resolution(int width, int height, string name)
        {
            Name = name;
            Width = width;
            Height = height;
        }
    }

    [HideInInspector]
    public bool Transparency = false; // Switch
    /// <summary>
    /// Set directly or through StartRecord and StopRecord; Update writes one PNG per call while it
    /// is true.
    /// </summary>
    public bool Record = false; // Switch

    [HideInInspector]
    private bool _recordWasStarted;

    [HideInInspector]
    public int ScreenNr = 0;

    [HideInInspector]
    public int FrameNr = 0;

    [HideInInspector]
    public bool ResolutionsFoldout = false;

    [HideInInspector]
    public bool ResetFrameNrAfterStop = false;

    [HideInInspector]
    public List<Resolution> CustomResolutions = new List<Resolution>() {
        new Resolution (1920, 1080, "FullHD"),
        new Resolution (3240, 2160, "4K")
    }; // Data

    /// <summary>
    /// ResWidth and ResHeight size both the render texture and the PNG.
    /// </summary>
    [HideInInspector]
    public int ResWidth = 1920;
    
    [HideInInspector]
    public int ResHeight = 1080;

    [HideInInspector]
    public string Folder = "CaptureOutput";
    
    [HideInInspector]
    public string PrintScreenName = "Screenshot";
    
    [HideInInspector]
    public string RecordName = "shot";
    
    [HideInInspector]
    public int FrameRate = 30;

    /// <summary>
    /// With the defaults and FrameNr 7 this yields CaptureOutput/shot-&lt;today in yyyy-MM-dd
    /// form&gt;_7.png.
    /// </summary>
    public string RenderName()
    {
        return string.Format("{0}/" + RecordName + "-{1}_{2}.png"
            , Folder
            , System.DateTime.Now.ToString("yyyy-MM-dd")
            , FrameNr);
    }

    /// <summary>
    /// With the defaults and ScreenNr 0 this yields CaptureOutput/Screenshot_0.png.
    /// </summary>
    public string ScreenShotName()
    {
        return string.Format("{0}/{1}_{2}.png"
            , Folder
            , PrintScreenName
            , ScreenNr);
    }

    /// <summary>
    /// Only sets the flag; capture begins on the next Update call.
    /// </summary>
    public void StartRecord()
    {
        if (Record)
        {
            return;
        }

        Record = true;
    }

    public void StopRecord()
    {
        if (!Record)
        {
            return;
        }

        Record = false;
        // Clearing this here keeps Update from running its own stop handling again on the next
        // call.
        _recordWasStarted = false;


        if (ResetFrameNrAfterStop)
        {
            FrameNr = 0;
        }
    }

    public void PrintScreen()
    {
        // Folder is relative by default, so it resolves against the process working directory.
        if (!System.IO.Directory.Exists(Folder))
        {
            System.IO.Directory.CreateDirectory(Folder);
        }

        var _rt = new RenderTexture(ResWidth, ResHeight, 24);
        // The camera draws into the off-screen texture instead of the screen, so the target is
        // swapped before Render.
        GetComponent<Camera>().targetTexture = _rt;

        Texture2D screenShot;
        // RGB24 drops the alpha channel; RGBA32 keeps it so a transparent background survives into
        // the PNG.
        if (!Transparency)
        {
            screenShot = new Texture2D(ResWidth, ResHeight, TextureFormat.RGB24, false);
        }
        else
        {
            screenShot = new Texture2D(ResWidth, ResHeight, TextureFormat.RGBA32, false);
        }
        GetComponent<Camera>().Render();
        // ReadPixels copies from the active render texture, so it must be made active after
        // rendering and before reading.
        RenderTexture.active = _rt;
        screenShot.ReadPixels(new Rect(0, 0, ResWidth, ResHeight), 0, 0);
        // The target and active texture are cleared before the render texture is destroyed, so
        // neither still points at it afterwards.
        GetComponent<Camera>().targetTexture = null;
        RenderTexture.active = null;
        DestroyImmediate(_rt);
        byte[] bytes = screenShot.EncodeToPNG();
        DestroyImmediate(screenShot);

        var name = ScreenShotName();

        System.IO.File.WriteAllBytes(name, bytes);
        // The counter advances only after the write returns, so a failed write reuses the same
        // name next time.
        ScreenNr++;
    }

    void Update()
    {
        // Zero returns Time to real time each frame; only the recording branch sets a fixed step.
        Time.captureFramerate = 0;

        if (!Record)
        {
            // Handles Record being cleared without StopRecord, such as from the inspector, by
            // running the stop reset once.
            if (_recordWasStarted)
            {
                _recordWasStarted = false;
                if (ResetFrameNrAfterStop)
                {
                    FrameNr = 0;
                }
            }
        }

        if (Record)
        {
            _recordWasStarted = true;

            // Game time now advances 1/FrameRate per frame however long saving takes; at 30, each
            // PNG covers 1/30 s.
            Time.captureFramerate = FrameRate;

            if (!System.IO.Directory.Exists(Folder))
            {
                System.IO.Directory.CreateDirectory(Folder);
            }

            // Same render-and-read sequence as PrintScreen, with a fresh render texture and
            // texture each frame.
            var _rt = new RenderTexture(ResWidth, ResHeight, 24);
            GetComponent<Camera>().targetTexture = _rt;

            Texture2D screenShot;
            if (!Transparency)
            {
                screenShot = new Texture2D(ResWidth, ResHeight, TextureFormat.RGB24, false);
            }
            else
            {
                screenShot = new Texture2D(ResWidth, ResHeight, TextureFormat.RGBA32, false);
            }
            GetComponent<Camera>().Render();
            RenderTexture.active = _rt;
            screenShot.ReadPixels(new Rect(0, 0, ResWidth, ResHeight), 0, 0);
            GetComponent<Camera>().targetTexture = null;
            RenderTexture.active = null;
            DestroyImmediate(_rt);
            byte[] bytes = screenShot.EncodeToPNG();
            DestroyImmediate(screenShot);

            var name = RenderName();

            System.IO.File.WriteAllBytes(name, bytes);
            FrameNr++;
        }
    }
}
