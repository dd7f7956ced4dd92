/*
 * Search point with an Id and a taken flag; its editor cube is destroyed outside the editor.
 */
using UnityEngine;

public class EnemySearchpoint : MonoBehaviour
{
    public int Id;
    public GameObject EditorCube;

    public bool IsTaken { get; set; }

    private void Start()
    {
        if (!SiegeEditorMainController.IsEditor)
        {
            Destroy(EditorCube);
        }
    }
}
