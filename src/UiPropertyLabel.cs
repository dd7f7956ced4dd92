/*
 * Base class for the property labels that UiPropertiesPanel creates. It holds the label text, the
 * input container, the label type and two empty virtual refresh hooks, which the panel calls on
 * every label.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiPropertyLabel : MonoBehaviour
{
    public TextMeshProUGUI LabelText;
    public Transform InputsHolder;
    public GridLayoutGroup GridLayoutGroupInputsHolder;

    public PropertyLabelType LabelType { get; protected set; }
    /// <summary>
    /// Resolved through the editor manager on each access instead of being stored.
    /// </summary>
    protected UiPropertiesPanel _uiWindow { get { return EditorSTF.UiEditorManager.UiPropertiesPanel; } }

    /// <summary>
    /// Maps each district to a one-letter prefix, A through K.
    /// </summary>
    public static Dictionary<District, string> DistrictPrefixes = new Dictionary<District, string>
    {
        { District.Marketplace, "A" },
        { District.Cheapside, "B" },
        { District.TheCraftsDistrict, "C" },
        { District.TheHarbour, "D" },
        { District.TheFilthies, "E" },
        { District.TheGoldenCorner, "F" },
        { District.TheTempleOfTheForefather, "G" },
        { District.TheHighCity, "H" },
        { District.TheLowTown, "I" },
        { District.TarSmokersIsle, "J" },
        { District.Castle, "K" },
    };

    public virtual void RefreshItemsContainer()
    {
    }

    public virtual void RefreshPalette()
    {
    }
}
