/*
 * Makes the last pointer event data for a pointer id available publicly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomStandaloneInputModule : StandaloneInputModule {

    public PointerEventData GetData(int id) {
        return GetLastPointerEventData(id);
    }
}
