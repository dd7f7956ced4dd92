// Replacement for the Unity UI Extensions package's CooldownButton: a button that, once pressed,
// cannot be pressed again until its cooldown time has passed. The elapsed time runs on the player
// loop (game time).
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class CooldownButton : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>Length of the cooldown, in seconds.</summary>
        public float CooldownTimeout;

        /// <summary>Seconds passed since the cooldown started.</summary>
        public float CooldownTimeElapsed;

        [System.NonSerialized] bool CooldownActive;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (CooldownActive) return;
            CooldownTimeElapsed = 0f;
            CooldownActive = true;
        }

        void Update()
        {
            if (!CooldownActive) return;
            CooldownTimeElapsed += Time.deltaTime;
            if (CooldownTimeElapsed >= CooldownTimeout)
            {
                CooldownTimeElapsed = CooldownTimeout;
                CooldownActive = false;
            }
        }
    }
}
