/*
 * Component that only stores an integer Id.
 */
using UnityEngine;

public class SleepPoint : MonoBehaviour
{
    public int Id;  
}
