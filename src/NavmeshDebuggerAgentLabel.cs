/*
 * Draws the agent's current path each frame as a line and shows a floating label with the path
 * status and remaining distance. Awake finds the agent and reuses the object's LineRenderer, or
 * adds a white one. Update creates the label on first use and then edits its text through
 * UiDebugStickLabel. OnDestroy removes both the line and the label.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;


public class NavmeshDebuggerAgentLabel : MonoBehaviour
{

    public NavMeshAgent Agent;
    public LineRenderer Line;

    GameObject Label;

    void Awake()
    {
        Agent = GetComponent<NavMeshAgent>();
        Line = GetComponent<LineRenderer>();
        if (Line == null)
        {
            Line = gameObject.AddComponent<LineRenderer>();
            Line.material = new Material(Shader.Find("Custom/Lines")) { color = Color.white };
            Line.startWidth = 0.5f;
            Line.endWidth = 0.5f;
            Line.startColor = Color.white;
            Line.endColor = Color.white;
            Line.shadowCastingMode = ShadowCastingMode.Off;
        }
    }

    void OnDestroy()
    {
        // The line renderer is destroyed even when it was already on the object rather than added
        // in Awake.
        Destroy(Line);
        if (Label != null)
        {
            Destroy(Label.gameObject);
        }
    }

    void Update()
    {
        NavMeshPath path = Agent.path;
        string label = string.Empty;
        if (Label == null)
        {
            // The label starts empty, 5 units up, and is filled in at the end of this same Update.
            Label = UiDebugStickLabel.Instance.AddText(label, gameObject, Color.white, new Vector2(0, 5));
        }
        if (path != null)
        {
            Line.positionCount = path.corners.Length;
            for (int i = 0; i < path.corners.Length; i++)
            {
                // Each corner is raised by one unit. For example, a corner at (2,0,3) is drawn at
                // (2,1,3).
                Line.SetPosition(i, path.corners[i] + new Vector3(0, 1, 0));
            }
            label = string.Format("Status: {0}, Distance left: {1}", path.status, Agent.remainingDistance);
        }
        else
        {
            label = "no path";
        }
        // The label is looked up by the instance id of the object returned from AddText.
        UiDebugStickLabel.Instance.EditText(Label.GetInstanceID(), label);
    }
}
