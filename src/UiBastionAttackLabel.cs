/*
 * Holds no fields or methods.
 */
using UnityEngine;

public class UiBastionAttackLabel : MonoBehaviour
{


}
