/*
 * Destroys its own object in the first Update where the particle system reports it is no longer
 * alive.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
	private void Update()
	{
		if (!GetComponent<ParticleSystem>().IsAlive())
		{
			Destroy(gameObject);
		}
	}
}
