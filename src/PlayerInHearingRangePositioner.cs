/*
 * Keeps a marker on the line from From toward To, Distance units out, or at To if that is closer.
 * The marker faces From and is updated every frame.
 */
using UnityEngine;

public class PlayerInHearingRangePositioner : MonoBehaviour
{
    public Transform From;
    public Transform To;
    public PlayerInHearingRange Cone;
    public float Distance = 10f;

    public void Setup(Transform from, Transform to, Color col)
    {
        From = from;
        To = to;
        Position();
        Cone.SetFirstColor(col);
        gameObject.SetActive(true);
    }

    public void Update()
    {
        Position();
    }

    private void Position()
    {
        Vector3 pos = Vector3.MoveTowards(From.position, To.position, Distance);
        transform.LookAt(From);
        transform.position = pos;
    }
}
