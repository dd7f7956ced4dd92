/*
 * Activates every object in GameObjectsToActivate when the mod's main module is a demo or preview;
 * otherwise nothing changes.
 */
using UnityEngine;

public class SiegeEditorDemoChecker : MonoBehaviour
{
    public GameObject[] GameObjectsToActivate;

    public void Check(ModData modData)
    {
        if (modData.MainModule.IsDemo || modData.MainModule.IsPreview)
        {
            for (int i = 0; i < GameObjectsToActivate.Length; i++)
            {
                GameObjectsToActivate[i].SetActive(true);
            }
        }
    }
}
