/*
 * Toggles the console's Panel object and passes each new state to SiegeInput; OnPanelEnabled and
 * OnPanelDisabled are raised only when Unity enables or disables this component itself, which
 * SetState does not do.
 */
using System;
using UnityEngine;

public class UiConsolePanel : MonoBehaviour
    {
        public GameObject Panel;

        public event Action OnPanelEnabled;
        public event Action OnPanelDisabled;

        public bool IsActive
        {
            // Reads the child Panel object, not this component's own GameObject.
            get { return Panel.activeSelf; }
        }

        public void ChangeState()
        {
            SetState(!Panel.activeSelf);
        }

        public void SetState(bool state)
        {
            Panel.SetActive(state);
            SiegeInput.ChangeConsoleRunningStatusTo(state);
        }

        private void OnEnable()
        {
            if (OnPanelEnabled != null)
            {
                OnPanelEnabled();
            }
        }

        private void OnDisable()
        {
            if (OnPanelDisabled != null)
            {
                OnPanelDisabled();
            }
        }
    }
