using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A straight UI line between two transforms, redrawn every frame so it follows them: the links
/// between waypoints (world objects, projected through the editor camera) and between text event
/// nodes (UI objects, already in screen space). The line's rect is stretched along the x axis from
/// one end to the other; its height is the line's thickness.
/// </summary>
public class UiLine : MonoBehaviour
{
    public Image LineImage;

    private Transform _start;
    private Transform _end;
    private bool _isUiSpace;
    private RectTransform _rectTransform;

    private RectTransform _rect
    {
        get { return _rectTransform != null ? _rectTransform : (_rectTransform = transform as RectTransform); }
    }

    private Image _image
    {
        get { return LineImage != null ? LineImage : (LineImage = GetComponent<Image>()); }
    }

    /// <summary>
    /// With isUiSpace false both ends are world objects and are projected through the editor
    /// camera; with true their positions are already screen positions. A missing end leaves
    /// nothing to connect, so the line is not drawn until Set is called with both ends.
    /// </summary>
    public void Set(Transform start, Transform end, bool isUiSpace = false)
    {
        _start = start;
        _end = end;
        _isUiSpace = isUiSpace;
        UpdateLine();
    }

    public void SetColor(Color color)
    {
        if (_image != null)
        {
            _image.color = color;
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        UpdateLine();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        UpdateLine();
    }

    private void UpdateLine()
    {
        Vector3 startPoint;
        Vector3 endPoint;
        bool visible = TryGetScreenPoint(_start, out startPoint) & TryGetScreenPoint(_end, out endPoint);

        if (_image != null)
        {
            _image.enabled = visible;
        }

        if (!visible || _rect == null)
        {
            return;
        }

        Vector2 delta = new Vector2(endPoint.x - startPoint.x, endPoint.y - startPoint.y);
        // The rect's size is in canvas units while the points are in pixels, so the length is
        // divided by the canvas scale.
        float scale = _rect.lossyScale.x != 0f ? _rect.lossyScale.x : 1f;
        float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;

        _rect.pivot = new Vector2(0.5f, 0.5f);
        _rect.position = new Vector3((startPoint.x + endPoint.x) * 0.5f, (startPoint.y + endPoint.y) * 0.5f, 0f);
        _rect.sizeDelta = new Vector2(delta.magnitude / scale, _rect.sizeDelta.y);
        _rect.rotation = Quaternion.Euler(0f, 0f, angle);
    }

    /// <summary>
    /// False for a missing or destroyed end, and for a world point behind the camera, which would
    /// otherwise be mirrored onto the screen.
    /// </summary>
    private bool TryGetScreenPoint(Transform target, out Vector3 screenPoint)
    {
        screenPoint = Vector3.zero;
        if (target == null)
        {
            return false;
        }

        if (_isUiSpace)
        {
            screenPoint = target.position;
            return true;
        }

        Camera camera = EditorSTF.Camera;
        if (camera == null)
        {
            return false;
        }

        screenPoint = camera.WorldToScreenPoint(target.position);
        return screenPoint.z > 0f;
    }
}
