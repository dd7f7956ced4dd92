/*
 * Destroys the whole GameObject once its particle system stops.
 */
using UnityEngine;

public class DestroyParticlesOnStop : MonoBehaviour
{
	/// <summary>
	/// Unity calls this only when the stop action is Callback.
	/// </summary>
	private void OnParticleSystemStopped()
	{
		Destroy(this.gameObject);
	}
}
