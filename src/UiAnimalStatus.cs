/*
 * Status icon that follows a world object. Setup moves it under the UI object-buttons holder,
 * anchors it at a fixed offset and starts it hidden; Show and Hide toggle the object and its
 * sticking registration together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiAnimalStatus : MonoBehaviour
{
    [SerializeField] private UiStickToObject _uiStickToObject;

    public Image StatusIcon;

    public void Setup(Transform toStick)
    {
        transform.SetParent(UiManager.Instance.ObjectButtonsHolder.transform);
        _uiStickToObject.InitPositions(-14f, 36f, toStick);
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        _uiStickToObject.Unregister();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        _uiStickToObject.Register();
    }
}
