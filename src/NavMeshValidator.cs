/*
 * Collects the interactive objects whose work points all lie away from the navmesh and logs each
 * one. In editor mode it gathers interactives under every object speaker, refreshing their work
 * point positions first. Otherwise it takes the active interactives in the scene. The result goes
 * to the static BrokenInteractives list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NavMeshValidator
{
    public static List<InteractiveObjectBase> BrokenInteractives;

    public void Validate(bool editor)
    {
        var objects = new List<InteractiveObjectBase>();

        if (editor)
        {
            // A set is used because the same interactive can be reached through more than one
            // speaker entry.
            var hashInteractives = new HashSet<InteractiveObjectBase>();
            foreach (var kvObjectSpeaker in EditorSTF.MainController.ObjectsEditorController.ObjectspeakersDict)
            {
                foreach (var objSpeker in kvObjectSpeaker.Value)
                {
                    var ios = objSpeker.GetComponentsInChildren<InteractiveObjectBase>(true);
                    for (int i = 0; i < ios.Length; i++)
                    {
                        // Work points are recomputed before the navmesh check, so the check uses
                        // current positions.
                        ios[i].UpdateWorkpointPositions();
                        hashInteractives.Add(ios[i]);
                    }
                }
            }
            objects = hashInteractives.ToList();
        }
        else
        {
            objects = Object.FindObjectsOfType<InteractiveObjectBase>().ToList();
        }

        // The list is replaced on every call, so it holds only the latest run's result.
        BrokenInteractives = new List<InteractiveObjectBase>();

        foreach (var o in objects)
        {
            // The flag becomes true as soon as one work point samples onto the navmesh within 1
            // unit. An object is collected only when none do, and that includes objects with zero
            // work points.
            bool isBroken = false;
            for (int i = 0; i < o.WorkPoints.Count; i++)
            {
                if (NavmeshUtility.CheckIfPositionIsOnNavmesh(o.WorkPoints[i].position, 1))
                {
                    isBroken = true;
                    break;
                }
            }
            if (!isBroken)
            {
                BrokenInteractives.Add(o);
            }
        }

        for (int i = 0; i < BrokenInteractives.Count; i++)
        {
            // Passing the GameObject as context lets the console entry point at the object.
            Debug.Log(BrokenInteractives[i].name, BrokenInteractives[i].gameObject);
        }
    }
}
