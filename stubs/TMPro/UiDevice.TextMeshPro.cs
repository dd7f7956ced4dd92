// Stand-in for the device's part on TextMesh Pro's controls (the rest of UiDevice is the engine UI's):
// typing into a TMP_InputField, choosing a TMP_Dropdown option, and the state of TMP texts, fields
// and dropdowns in "show".
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static partial class UiDevice
    {
        static partial void AddTextMeshProKinds()
        {
            AddTyper<TMP_InputField>(TypeInto);
            AddTyper<TMP_Dropdown>(Choose);
            AddDescriber<TMP_Text>(t => t.GetType().Name + " " + Quote(t.text));
            AddDescriber<TMP_InputField>(f => "TMP_InputField text=" + Quote(f.text) + Flag(f));
            AddDescriber<TMP_Dropdown>(d => "TMP_Dropdown value=" + d.value + " caption=" + Quote(d.options.Count > 0 ? d.options[Mathf.Clamp(d.value, 0, d.options.Count - 1)].text : "")
                + " options=[" + string.Join(", ", d.options.ConvertAll(o => o.text)) + "]" + Flag(d));
        }

        /// <summary>Typing into a TMP_InputField: select it, type over its text, press Enter.</summary>
        static bool TypeInto(TMP_InputField f, string text)
        {
            if (!f.IsActive() || !f.IsInteractable())
            {
                Debug.LogWarning("Type: '" + f.name + "' is not interactable");
                return false;
            }
            Select(f.gameObject);
            f.TypeOver(text);
            return true;
        }

        /// <summary>Choosing a TMP_Dropdown option by its text (exact, then ignoring case and spaces around), else by its index.</summary>
        static bool Choose(TMP_Dropdown d, string option)
        {
            if (!d.IsActive() || !d.IsInteractable())
            {
                Debug.LogWarning("Type: '" + d.name + "' is not interactable");
                return false;
            }
            int index = d.options.FindIndex(o => o.text == option);
            if (index < 0) index = d.options.FindIndex(o => o.text != null && string.Equals(o.text.Trim(), option.Trim(), System.StringComparison.OrdinalIgnoreCase));
            int parsed;
            if (index < 0 && int.TryParse(option, out parsed) && parsed >= 0 && parsed < d.options.Count) index = parsed;
            if (index < 0)
            {
                Debug.LogWarning("Type: '" + d.name + "' has no option " + Quote(option));
                return false;
            }
            Select(d.gameObject);
            d.value = index;
            return true;
        }
    }
}
