/*
 * Shows its GameObject only when the requested tab matches its own Tab.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiOptionsTab : MonoBehaviour
{
    public OptionsTab Tab;

    public virtual void Init(OptionsTab tab)
    {
        gameObject.SetActive(tab == Tab);
    }
}
