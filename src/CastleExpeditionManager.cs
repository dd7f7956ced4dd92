/*
 * Checks and starts expeditions that run from a root node for a single character.
 * CanTriggeredExpeditionBeInited looks up the root node by id and tests it. StartExpedition looks
 * the node up again, starts its text event with a one-character party and raises IsAnyTextEventOn.
 * For districts outside the castle, it also records the trigger and the zone in the game summary.
 */
using System.Collections.Generic;
using UnityEngine;

public class CastleExpeditionManager : MonoBehaviour
{
    /// <summary>
    /// Set to true by StartExpedition; nothing here clears it.
    /// </summary>
    public bool IsAnyTextEventOn;

    public bool CanTriggeredExpeditionBeInited(Character character, int rootNodeNameId)
    {
        RootNode foundRootNode = StaticTagFinder.RootNodeManager.GetRootNodeWithId(rootNodeNameId);
        if (foundRootNode != null && !foundRootNode.IsRootBlocked && foundRootNode.Nodes.Count > 0)
        {
            List<Character> party = new List<Character>() { character };
            // A root node without trigger values passes; otherwise the one-character party must
            // satisfy them.
            if (foundRootNode.RootNodeTriggerValues == null || foundRootNode.RootNodeTriggerValues.CanExpeditionBeTriggered(party))
            {
                return true;
            }
        }
        else
        {
            Debug.LogError("Cannot find proper RootNode!", this);
        }

        // Reached on every failure path, so a missing or blocked node logs both errors.
        Debug.LogError("Can't trigger expedition.");
        return false;
    }

    public void StartExpedition(Character character, int rootNodeId, District district = District.None)
    {
        RootNode foundRootNode = StaticTagFinder.RootNodeManager.GetRootNodeWithId(rootNodeId);
        if (foundRootNode != null && foundRootNode.Nodes.Count > 0)
        {
            List<Character> party = new List<Character>() { character };
            foundRootNode.InitTextEventWithCharacter(party);
            IsAnyTextEventOn = true;

            if(district != District.None && district != District.Castle && StaticTagFinder.GameSummaryManager != null)
            {
                StaticTagFinder.GameSummaryManager.AddStartedTextEventTriggers(rootNodeId);
                StaticTagFinder.GameSummaryManager.AddToVisitedZones(district);
            }
        }
        else
        {
            Debug.LogError("Cannot find proper RootNode!", this);
        }
    }
}
