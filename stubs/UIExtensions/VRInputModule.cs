// Replacement for the Unity UI Extensions package's VRInputModule: the input module of a world-space
// menu driven by a cursor object (VRCursor). The cursor reports what it touches and clicks; the
// module sends the matching pointer enter, exit and submit events to that object.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : BaseInputModule
    {
        /// <summary>Where the cursor is, in world space.</summary>
        public static Vector3 cursorPosition;

        static PointerEventData NewEventData()
        {
            EventSystem system = EventSystem.current;
            return new PointerEventData(system) { position = cursorPosition };
        }

        public static void PointerEnter(GameObject obj)
        {
            var data = NewEventData();
            data.pointerEnter = obj;
            ExecuteEvents.Execute(obj, data, ExecuteEvents.pointerEnterHandler);
        }

        public static void PointerExit(GameObject obj)
        {
            var data = NewEventData();
            ExecuteEvents.Execute(obj, data, ExecuteEvents.pointerExitHandler);
        }

        public static void PointerSubmit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, NewEventData(), ExecuteEvents.submitHandler);
        }

        public override void Process() { }
    }
}
