// Replacement for the Unity UI Extensions package's ScrollPositionController: keeps the scroll
// position of a FancyScrollView (in items, 0 .. data count - 1) and reports each change through
// OnUpdatePosition.
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class ScrollPositionController : MonoBehaviour
    {
        [System.Serializable]
        public class UpdatePositionEvent : UnityEvent<float> { }

        public UpdatePositionEvent OnUpdatePosition = new UpdatePositionEvent();

        [System.NonSerialized] int dataCount;
        [System.NonSerialized] float currentPosition;

        public void SetDataCount(int dataCount)
        {
            this.dataCount = dataCount;
        }

        /// <summary>Moves to item <paramref name="index"/> (kept inside the data) and reports the new position.</summary>
        public void ScrollTo(int index)
        {
            currentPosition = Mathf.Clamp(index, 0, Mathf.Max(0, dataCount - 1));
            OnUpdatePosition.Invoke(currentPosition);
        }
    }
}
