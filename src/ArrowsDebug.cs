/*
 * Spawns a test projectile on each S key press, placing it here, turning it toward Target and
 * starting it with RandomChange.
 */
using UnityEngine;
/// <summary>
/// Test Class
/// </summary>
public class ArrowsDebug : MonoBehaviour
{
    public PlayerProjectile Arrow;
    public Transform Target;
    public Vector3 RandomChange;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            PlayerProjectile newArrow = Instantiate(Arrow);
            newArrow.transform.position = transform.position;
            newArrow.transform.LookAt(Target);
            newArrow.StartProjectile(transform.position, Target.position, transform, RandomChange);
        }
    }
}
