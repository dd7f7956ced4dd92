/*
 * Key-binding button for one game action. A click switches the label to a translated "press any
 * key" prompt and sets a listening flag. The load balancer's update tick then polls the keyboard,
 * and on a key press it writes the key name onto the button and clears the flag. The action's
 * translated name goes in the separate controls text. Start registers with the load balancer and
 * OnDestroy unregisters.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiControlsButton : MonoBehaviour, ILoadBalancerTick
{
    public SiegeKeyCode SiegeKeyCode;
    public Button Button;
    public Text ButtonText;
    public Text ControlsText;

    bool _isListeningForKey = false;
    int _loadBalancerId;
    ControlsManager _manager;

    void Awake()
    {
        _manager = StaticTagFinder.ControlsManager;   
    }

    // Start is called before the first frame update
    void Start()
    {
        AddLoadBalancerTick();
    }

    void OnDestroy()
    {
        RemoveLoadBalancerTick();
    }

    public void UpdateTick()
    {
        if (_isListeningForKey)
        {
            // Checks every KeyCode value on each tick while listening; the loop does not stop at
            // the first hit, so keys pressed on the same tick are handled in enum order and the
            // last one sets the label.
            foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(kcode))
                {
                    // A key the controls manager reports as already set goes to SwapKeys, any
                    // other key to SetKey; both end listening.
                    if (!StaticTagFinder.ControlsManager.IsKeySet(kcode))
                    {
                        SetKey(kcode);
                    }
                    else
                    {
                        SwapKeys(kcode);
                    }
                }
            }
        }
    }

    public void Init(SiegeKeyCode siegeKeyCode)
    {
        this.SiegeKeyCode = siegeKeyCode;
        // Clearing listeners first means calling Init again for another action leaves exactly one
        // click handler.
        this.Button.onClick.RemoveAllListeners();
        this.Button.onClick.AddListener(delegate { ListenForKey(); });

        Refresh();
    }

    public void Refresh()
    {
        ControlsText.text = LanguageManager.Translate(SiegeInput.GetName(SiegeKeyCode));
    }

    public void SetDefaultKeyText()
    {
        ControlsText.text = LanguageManager.Translate(SiegeInput.GetName(SiegeKeyCode));
    }

    public void SetButtonName(KeyCode keyCode)
    {
        ButtonText.text = keyCode.ToString();
    }

    void ListenForKey()
    {
        ButtonText.text = LanguageManager.Translate("GuiPressAnyKey");
        _isListeningForKey = true;
    }

    void SetKey(KeyCode keyCode)
    {
        SetButtonName(keyCode);
        _isListeningForKey = false;
    }

    void SwapKeys(KeyCode keyCode)
    {
        // Looks up which action currently owns the pressed key.
        SiegeKeyCode otherSiegeKeyCode =  _manager.GetSiegeKeyCodeByKeyCode(keyCode);

        SetButtonName(keyCode);
        _isListeningForKey = false;
    }

    #region LoadBalancer
    public void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId() => _loadBalancerId;
    #endregion
}
