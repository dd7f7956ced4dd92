// Stand-in for the engine's UnityEngine.EventSystems.BaseRaycaster: a component that finds UI objects
// under the pointer. Here the device stand-in knows what the pointer is over, so Raycast asks it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            UiDevice.Raycast(eventData, resultAppendList);
        }

        public virtual Camera eventCamera { get { return null; } }

        public virtual int sortOrderPriority { get { return int.MinValue; } }
        public virtual int renderOrderPriority { get { return int.MinValue; } }

        public override string ToString() { return "Name: " + gameObject + "\neventCamera: " + eventCamera; }
    }
}
