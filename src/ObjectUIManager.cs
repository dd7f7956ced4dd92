/*
 * Calls MoveGUI on every non-null registered UiStickToObject in LateUpdate, which runs after all
 * Update calls. The static list is cleared when this manager is destroyed, since it would
 * otherwise outlive it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectUIManager : MonoBehaviour
{
    public static List<UiStickToObject> StickToObjectScripts = new List<UiStickToObject>();

    private void LateUpdate()
    {
        for (var i = 0; i < StickToObjectScripts.Count; i++)
        {
            if (StickToObjectScripts[i] != null)
            {
                StickToObjectScripts[i].MoveGUI();
            }
        }
    }

    private void OnDestroy()
    {
        StickToObjectScripts.Clear();
    }
}
