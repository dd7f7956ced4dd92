using UnityEngine;

namespace Siege
{
    /// <summary>
    /// Component of held buttons. UiDropdown imports its static members, but the code reads none,
    /// so it declares none.
    /// </summary>
    public class ButtonHoldHandler : MonoBehaviour
    {
    }
}
