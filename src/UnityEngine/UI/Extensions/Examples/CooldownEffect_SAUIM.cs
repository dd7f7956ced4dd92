/*
 * Each frame, sets the soft mask's CutOff from how far the assigned CooldownButton has progressed.
 * A missing cooldown is only logged at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions.Examples
{
    [RequireComponent(typeof(SoftMaskScript))]
    public class CooldownEffect_SAUIM : MonoBehaviour
    {
        /// <summary>
        /// Cooldown whose progress drives the mask cutoff.
        /// </summary>
        public CooldownButton cooldown;

        private SoftMaskScript sauim;

        void Start()
        {
            if (cooldown == null)
            {
                Debug.LogError("Missing Cooldown Button assignment");
            }

            sauim = GetComponent<SoftMaskScript>();
        }

        void Update()
        {
            // Mathf.Lerp clamps its factor, so CutOff stays between 0 and 1; for example, 2 s of a
            // 4 s timeout gives 0.5.
            sauim.CutOff = Mathf.Lerp(0f, 1f, cooldown.CooldownTimeElapsed / cooldown.CooldownTimeout);
        }
    }
}
