/*
 * Keeps a screen-space UI element over a world transform, plus a pixel offset. On Start it takes
 * the main camera and adds itself to ObjectUIManager.StickToObjectScripts, and it removes itself
 * when destroyed. MoveGUI only repositions the element when called and does nothing without both a
 * target and a camera.
 */
using UnityEngine;

public class UiStickToObject : MonoBehaviour
{
    public Transform ObjectToFollow;
    
    [SerializeField] private float _offsetX = 0f;
    [SerializeField] private float _offsetY = 0f;
    public Camera Camera { get; set; }

    private void Start()
    { 
        Camera = StaticTagFinder.CameraMain;
        Register();
    }

    private void OnDestroy()
    {
        Unregister();
    }

    public void Unregister()
    {
        if (ObjectUIManager.StickToObjectScripts.Contains(this))
        {
            ObjectUIManager.StickToObjectScripts.Remove(this);
        }
    }

    public void Register()
    {
        // There is no check for an existing entry, so calling Register twice lists the script
        // twice, while Unregister removes one entry per call.
        ObjectUIManager.StickToObjectScripts.Add(this);
    }

    public void InitPositions(float offsetX, float offsetY, Transform objectToFollow)
    {
        _offsetX = offsetX;
        _offsetY = offsetY;
        ObjectToFollow = objectToFollow;
    }

    public void MoveGUI()
    {
        if (ObjectToFollow != null && Camera != null)
        {
            // WorldToScreenPoint returns pixels, so the offsets are in pixels. An object at screen
            // (400, 300) with offsets (0, 50) places the UI at (400, 350).
            var position = Camera.WorldToScreenPoint(ObjectToFollow.position);
            position.x += _offsetX;
            position.y += _offsetY;

            transform.position = position;
        }
    }
}
