/*
 * Gives scene objects an inspector-assigned reference to the load-game window.
 */
using UnityEngine;

public class LoadingWindowHolder : MonoBehaviour
{
    public UiLoadGameWindow Window;
}
