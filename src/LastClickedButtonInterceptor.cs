/*
 * Detects left-button UI clicks by polling the mouse each frame. A press raycasts the UI and
 * records the front-most hit, and each held frame re-records it. On release, a matching hit walks
 * up its parents to the first Button, Toggle, Dropdown or TMP_Dropdown. That object's own
 * ISoundPlayable, or else a shared default handler, plays the sound, and then OnButtonClicked
 * fires.
 */
using Siege;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LastClickedButtonInterceptor : DontDestroyOnLoadStaticTagFinderObject
{
    /// <summary>
    /// Raised once per detected click, after the sound, with the same arguments the sound handler
    /// received.
    /// </summary>
    public event Action<LastClickedButtonEventArgs> OnButtonClicked;
    
    private PointerEventData _pointerEventData;

    private GameObject _gameObject;

    private RaycastResult _onMouseDownRaycast;
    private RaycastResult _onMouseHeldingDownRaycast;

    private List<RaycastResult> _onMouseDownRaycasts = new List<RaycastResult>();
    private List<RaycastResult> _onMouseHeldingDownRaycasts = new List<RaycastResult>();

    /// <summary>
    /// Both flags must be true on release for a click to count.
    /// </summary>
    private bool _wasOnDownSetted;
    private bool _wasOnHeldingDownSetted;
    
    private ISoundPlayable _soundPlayable;

    private Button _button;
    private Toggle _toggle;
    private Dropdown _dropdown;
    private TMP_Dropdown _tmpDropdown;

    private BaseInterceptedUiSoundBehaviour _baseInterceptedUiSoundBehaviour;

    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType
    {
        get { return DontDestroyOnLoadStaticTagFinderObjectType.LastClickedButtonInterceptor; }
    }

    /// <summary>
    /// Created on first use and reused afterwards; it captures the AudioController that exists at
    /// that moment.
    /// </summary>
    private BaseInterceptedUiSoundBehaviour BaseInterceptedUiSoundBehaviour
    {
        get
        {
            if (_baseInterceptedUiSoundBehaviour == null)
            {
                _baseInterceptedUiSoundBehaviour = new BaseInterceptedUiSoundBehaviour();
            }

            return _baseInterceptedUiSoundBehaviour;
        }
    }

    private void Start()
    {
        // One PointerEventData is reused for every raycast, and only its position changes.
        // EventSystem.current must therefore exist at Start.
        _pointerEventData = new PointerEventData(EventSystem.current);
    }

    private void Update()
    {
        // Each branch returns, so the held branch never runs on the press frame. A frame reporting
        // both press and release handles only the press.
        if (Input.GetMouseButtonDown(0))
        {
            UpdateOnMouseDownRaycasts();
            return;
        }

        if (Input.GetMouseButton(0))
        {
            UpdateOnMouseHeldingRaycasts();
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            GetLastClickedButtonWithGameObject();
        }
    }

    private void UpdateOnMouseDownRaycasts()
    {
        _wasOnDownSetted = false;
        _wasOnHeldingDownSetted = false;

        _onMouseDownRaycasts.Clear();
        _pointerEventData.position = Input.mousePosition;
        EventSystem.current.RaycastAll(_pointerEventData, _onMouseDownRaycasts);

        if (_onMouseDownRaycasts.Count > 0)
        {
            // RaycastAll sorts its hits, so index 0 is the front-most. Seeding the held hit here
            // lets a release with no held frame in between still match.
            _onMouseDownRaycast = _onMouseDownRaycasts[0];
            _wasOnDownSetted = true;
            _onMouseHeldingDownRaycast = _onMouseDownRaycast;
            _wasOnHeldingDownSetted = true;
        }
    }

    private void UpdateOnMouseHeldingRaycasts()
    {
        // Cleared first, so dragging off every UI element leaves it false, and the later release
        // fires nothing.
        _wasOnHeldingDownSetted = false;

        _onMouseHeldingDownRaycasts.Clear();
        _pointerEventData.position = Input.mousePosition;
        EventSystem.current.RaycastAll(_pointerEventData, _onMouseHeldingDownRaycasts);

        if (_onMouseHeldingDownRaycasts.Count > 0)
        {
            _onMouseHeldingDownRaycast = _onMouseHeldingDownRaycasts[0];
            _wasOnHeldingDownSetted = true;
        }
    }

    private void GetLastClickedButtonWithGameObject()
    {
        // Prevents from firing double events when user clicks on Dropdown's Item.
        if (_wasOnDownSetted && _wasOnHeldingDownSetted &&
            _onMouseDownRaycast.gameObject == _onMouseHeldingDownRaycast.gameObject)
        {
            // Only releases whose last held hit is the press hit reach here, so pressing on A and
            // releasing on B fires nothing. Unity equality also treats a destroyed object as null.
            if(_onMouseDownRaycast.gameObject == null)
                return;
         
            _gameObject = _onMouseDownRaycast.gameObject;
         
            do
            {
                // Reset on each step because the || chain stops at the first match, so fields left
                // from an earlier click would otherwise leak into the new arguments. The order
                // also makes a Button win over a Toggle on the same object.
                _button = null; _toggle = null; _dropdown = null; _tmpDropdown = null;
                if((_button = _gameObject.GetComponent<Button>()) != null ||
                    (_toggle = _gameObject.GetComponent<Toggle>()) != null ||
                    (_dropdown = _gameObject.GetComponent<Dropdown>()) != null ||
                    (_tmpDropdown = _gameObject.GetComponent<TMP_Dropdown>()) != null)
                {
                    HandleClickAndFireEvent(new LastClickedButtonEventArgs(_gameObject, _button, _toggle, _dropdown, _tmpDropdown));

                    return;
                }

                // Climbing parents lets a hit on a child graphic, such as a label, reach its
                // control. Reaching the root without a match fires nothing.
                if (_gameObject.transform.parent == null)
                    return;

                _gameObject = _gameObject.transform.parent.gameObject;
            }
            while (_gameObject != null);
        }
    }

    private void HandleClickAndFireEvent(LastClickedButtonEventArgs eventArgs)
    {
        // Only the object holding the control is searched, not the hit child or further ancestors.
        if((_soundPlayable = _gameObject.GetComponent<ISoundPlayable>()) != null)
        {
            _soundPlayable.PlaySoundOnClick(eventArgs);
        }
        else
        {
            BaseInterceptedUiSoundBehaviour.PlaySoundOnClick(eventArgs);
        }

        // Should be always at the end because you want to make sure 
        // that SoundPlayable is fired before the rest of the actions within that component & objects.
        OnButtonClicked?.Invoke(eventArgs);
    }
}
