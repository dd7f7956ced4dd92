/*
 * Exposes a window header's close button and title text for wiring elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Elvivia.Windows
{
	public class UiWindowHeader : MonoBehaviour
	{
        public Button CloseButton;
        public Text HeaderText;
    }
}
