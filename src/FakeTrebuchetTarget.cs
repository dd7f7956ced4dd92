using UnityEngine;

public class FakeTrebuchetTarget : MonoBehaviour
{
	public MeshRenderer Mesh;
	// Use this for initialization
	void Start () {
        // The target hides itself on start; the Mesh reference stays usable for other code.
        gameObject.SetActive(false);

    }
}
