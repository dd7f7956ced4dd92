/*
 * Draws debug overlays: text labels that follow world objects on a lazily built screen-space
 * canvas, and line-renderer circles or arcs attached under a transform. The Instance getter
 * creates the canvas and this component on first use, so AddText must be reached through Instance
 * or _debugCanvas is still unset. Each label is kept in a dictionary keyed by its GameObject's
 * instance ID. Update projects each target to the screen every frame and drops entries whose label
 * or target has been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiDebugStickLabel : MonoBehaviour
    {
        private const int FullAngle = 360;

        /// <summary>
        /// Static, so the whole scene shares one canvas and one label table; both are set together
        /// in the Instance getter.
        /// </summary>
        private static UiDebugStickLabel _instance;
        private static int _freeId;
        private static Canvas _debugCanvas;

        private string CircleName = "circle";
        private Dictionary<int, DebugStickLabel> _labels = new Dictionary<int, DebugStickLabel>();
        private Shader shader_;

        public static UiDebugStickLabel Instance
        {
            get
            {
                // Unity's overloaded == also treats a destroyed instance as null, so a new canvas
                // is built if the old one was destroyed.
                if (_instance == null)
                {
                    GameObject go = new GameObject("DebugCanvas");
                    Canvas c = go.AddComponent<Canvas>();
                    c.renderMode = RenderMode.ScreenSpaceOverlay;
                    CanvasScaler cs = go.AddComponent<CanvasScaler>();
                    cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                    cs.dynamicPixelsPerUnit = 100;
                    cs.referenceResolution = new Vector2(1920, 1080);
                    cs.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                    // A match value of 1 scales the UI by screen height alone against the 1080
                    // reference height.
                    cs.matchWidthOrHeight = 1;
                    GraphicRaycaster rc = go.AddComponent<GraphicRaycaster>();
                    RectTransform rt = go.GetComponent<RectTransform>();
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 3);
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 3);
                    _instance = go.AddComponent<UiDebugStickLabel>();
                    _debugCanvas = c;
                }

                return _instance;
            }
        }

        private Shader _shader
        {
            // Shader.Find runs once; the result is cached for every later line renderer.
            get { return shader_ ?? (shader_ = Shader.Find("Diffuse")); }
        }

        private void Start()
        {

        }

        /// <summary>
        /// Removal is deferred because changing the dictionary inside foreach throws; only the last
        /// stale key found is removed each frame, so several dead entries take several frames to
        /// clear.
        /// </summary>
        private void Update()
        {
            int removeKey = -1;

            foreach (KeyValuePair<int, DebugStickLabel> keyValuePair in _labels)
            {
                if ((keyValuePair.Value == null) || (keyValuePair.Value.Label == null) || (keyValuePair.Value.ToStick == null))
                {
                    removeKey = keyValuePair.Key;
                    continue;
                }

                // With a ScreenSpaceOverlay canvas, the label's world position is in screen
                // pixels, so the projected point plus Offset places it directly; z carries the
                // camera depth.
                Vector3 pos = StaticTagFinder.CameraMain.WorldToScreenPoint(keyValuePair.Value.ToStick.transform.position);
                keyValuePair.Value.Label.transform.position = pos + keyValuePair.Value.Offset;
            }

            if (removeKey != -1)
            {
                _labels.Remove(removeKey);
            }
        }

        public void EditText(int id, string text)
        {
            // Unknown ids are ignored silently; the id is the instance ID of the GameObject
            // returned by AddText.
            if (_labels.ContainsKey(id))
            {
                _labels[id].Text.text = text;
            }
        }

        public GameObject AddText(string text, GameObject toStick, Vector2 offset = new Vector2(), int fontSize = 20, bool bold = false)
        {
            // Same as the coloured overload, with black text.
            return AddText(text, toStick, Color.black, offset, fontSize, bold);
        }

        public GameObject AddText(string text, GameObject toStick, Color color, Vector2 offset = new Vector2(), int fontSize = 20, bool bold = false)
        {
            GameObject labelGo = new GameObject();
            labelGo.name = "Text";
            labelGo.transform.parent = _debugCanvas.transform;

            Text labelText = labelGo.AddComponent<Text>();
            RectTransform rt = labelGo.GetComponent<RectTransform>();
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 3);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 3);
            labelText.alignment = TextAnchor.MiddleCenter;
            labelText.horizontalOverflow = HorizontalWrapMode.Overflow;
            labelText.verticalOverflow = VerticalWrapMode.Overflow;
            Font mFont = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
            labelText.font = mFont;
            labelText.fontSize = fontSize;
            labelText.text = text;
            labelText.enabled = true;
            labelText.color = color;
            if (bold)
            {
                labelText.fontStyle = FontStyle.Bold;
            }
            labelGo.name = "Text Label";
            const bool state = false;

            // Passing false keeps local values rather than the world position, and the local
            // position set next is overwritten by Update on the next frame.
            labelGo.GetComponent<RectTransform>().SetParent(_debugCanvas.transform, state);
            labelGo.transform.localPosition = new Vector3(0, 25, 0);
            labelGo.transform.localScale = Vector3.one;

            DebugStickLabel dl = new DebugStickLabel();
            // Instance IDs are unique among live objects, so Add does not meet a duplicate key for
            // a freshly created label.
            dl.Id = labelGo.GetInstanceID();
            dl.Label = labelGo;
            dl.ToStick = toStick;
            dl.Offset = offset;
            dl.Text = labelText;

            _labels.Add(dl.Id, dl);

            return labelGo;
        }

        public GameObject DrawCircleAroundObject(GameObject container, float radius, int startAngle, int angle, Vector3 offset = new Vector3())
        {
            // Same as the coloured overload, with a white line.
            return DrawCircleAroundObject(container.transform, radius, startAngle, angle, Color.white, offset);
        }

        public GameObject DrawCircleAroundObject(Transform parent, float radius, int startAngle, int angle, Color color, Vector3 offset)
        {
            // Negated so that a positive start angle turns the arc the other way from the rotation
            // formula below.
            startAngle = -startAngle;
            // Any angle of 0 or less, or 360 or more, draws a full circle; 90 stays 90.
            int _angle = angle > 0 && angle < FullAngle ? angle : FullAngle;

            // Two extra points, at index 0 and at the end, close the shape around the _angle arc
            // points.
            LineRenderer circle = AddLineRenderer(parent, CircleName, color, _angle + 2, offset);

            // The radius vector is the parent's forward direction expressed in the circle's local
            // space, since positions are local.
            Vector3 dirX = radius * circle.transform.InverseTransformDirection(parent.transform.forward);
            float baseAngle = startAngle * Mathf.Deg2Rad;
            // Integer division happens before the float conversion: 90 gives 45, but 45 gives 22,
            // not 22.5.
            float halfAngle = _angle / 2;
            for (int i = 1; i <= _angle; ++i)
            {
                // One point per degree, centred on the start angle: for angle 90 and startAngle 0,
                // points span -45 to 44 degrees.
                float currentAngle = baseAngle + (i - 1 - halfAngle) * Mathf.Deg2Rad;
                // Rotates dirX about the local y axis by currentAngle, keeping its height.
                Vector3 pos_ = new Vector3((dirX.x * Mathf.Cos(currentAngle) - dirX.z * Mathf.Sin(currentAngle)), dirX.y, (dirX.x * Mathf.Sin(currentAngle) + dirX.z * Mathf.Cos(currentAngle)));
                circle.SetPosition(i, pos_);
            }

            // A partial arc starts and ends at the centre, forming a wedge; a full circle uses
            // -dirX, which equals the first point (-180 degrees), so the ring closes.
            Vector3 pos = _angle < FullAngle ? Vector3.zero : -dirX;
            circle.SetPosition(0, pos);  
            circle.SetPosition(_angle + 1, pos);

            DebugStickLabel dl = new DebugStickLabel();
            dl.Id = circle.gameObject.GetInstanceID();
            dl.Label = circle.gameObject;
            dl.ToStick = parent.gameObject;
            dl.Offset = offset;

            return circle.gameObject;
        }

        /// <summary>
        /// useWorldSpace is off, so the points move and rotate with the parent; each call creates
        /// its own material.
        /// </summary>
        private LineRenderer AddLineRenderer(Transform parent, string goName, Color color, int pointsCount, Vector3 offset)
        {
            GameObject go = new GameObject(goName);
            go.transform.SetParent(parent);
            go.transform.localPosition = offset;
            go.transform.localRotation = Quaternion.identity;
            LineRenderer lineRenderer = go.AddComponent<LineRenderer>();
            lineRenderer.material = new Material(_shader);
            lineRenderer.receiveShadows = false;
            lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lineRenderer.material.color = color;
            lineRenderer.positionCount = pointsCount;
            lineRenderer.useWorldSpace = false;
            return lineRenderer;
        }
    }
