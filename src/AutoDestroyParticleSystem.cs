/*
 * Destroys its GameObject once the particle system's duration has passed since Awake, using the
 * assigned system or the one on this object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AutoDestroyParticleSystem : MonoBehaviour {


	#region Editor

	public ParticleSystem targetParticleSystem;

	#endregion

	
	void Awake () {
		if (targetParticleSystem == null) {
			targetParticleSystem = GetComponent<ParticleSystem>();
		}

		Destroy(gameObject, targetParticleSystem.duration);
	}
}
