/*
 * Holds a BoxCollider reference. In Awake it takes the required collider from this object when
 * none was assigned in the Inspector.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SickFromRainAvoider : MonoBehaviour
{
    [SerializeField] private BoxCollider _boxCollider;
    
    
    private void Awake()
    {
        if(_boxCollider == null)
        {
            _boxCollider = GetComponent<BoxCollider>();
        }
    }
}
