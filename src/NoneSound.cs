/*
 * Empty handler: placing it on a control replaces the interceptor's default sound with silence.
 */
using Siege;
using UnityEngine;
using UnityEngine.UI;

public class NoneSound : MonoBehaviour, ISoundPlayable
{
    public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
    {
    }
}
