/*
 * Sets the Animation component's default clip to a fixed or random time and samples it, so the
 * object is posed at that point. Sampling happens in Start and, when sampleTimeOnEnable is set, on
 * every OnEnable.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationTimeModifier : MonoBehaviour {
	

	#region Editor

	public float initialSampleTime;

	public bool random;
	public float timeMin;
	public float timeMax = 1;

	public bool sampleTimeOnEnable;

	#endregion



	/// <summary>
	/// On first activation OnEnable runs before Start, so with both enabled the pose is sampled
	/// twice; in random mode Start's draw is the one that remains.
	/// </summary>
	private void OnEnable () {
		if (sampleTimeOnEnable)
			SampleTime();
	}

	private void Start () {
		SampleTime();
	}

	private void SampleTime () {
		var sampleTime = initialSampleTime;
		
		if (random)
			sampleTime = Random.Range(timeMin, timeMax);

		GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = sampleTime;
		GetComponent<Animation>().Sample();
	}
}
