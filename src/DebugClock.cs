/*
 * UI object holding serialized references to a clock text and its holder.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugClock : UiBaseObject {
    [SerializeField]
    private Text _clockText;

    [SerializeField]
    private GameObject _holder;
}
