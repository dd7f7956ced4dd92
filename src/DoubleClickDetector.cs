/*
 * Raises OnDoubleClick when two left clicks land within 0.25 seconds of real time, which ignores
 * Time.timeScale.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DoubleClickDetector : MonoBehaviour, IPointerClickHandler  
{
    public SiegeEvent OnDoubleClick = new SiegeEvent();
    private float _thresholdSec = 0.25f;
    private float _lastClickedTime;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (Time.realtimeSinceStartup - _lastClickedTime <= _thresholdSec)
            {
                if (OnDoubleClick != null)
                {
                    OnDoubleClick.Invoke();
                }

                // Resetting to 0 keeps a third quick click from counting as another double click.
                _lastClickedTime = 0;
            }
            else
            {
                _lastClickedTime = Time.realtimeSinceStartup;
            }
        }
    }
}
