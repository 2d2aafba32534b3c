using UnityEngine;

public class ResetParticleSystemOnEnable : MonoBehaviour
{
	public ParticleSystem target;
	
	private void OnEnable()
	{
		// Carry out zero simulation and single simulation updates without rendering
		// to initialize the partcile visualization in this frame.
		target.Simulate(0, true, true);
		// Plays from the state just reset, including child systems.
		target.Play(true);
	}
}
