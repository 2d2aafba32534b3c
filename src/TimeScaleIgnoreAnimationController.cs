/*
 * Drives a legacy animation clip from real time, so it keeps playing when Time.timeScale is
 * changed or is zero. Enabling the component restarts it from 0.
 */
using UnityEngine;

public class TimeScaleIgnoreAnimationController : MonoBehaviour {
	public Animation animationTarget;
	public AnimationClip clip;
	
	private float previousTime;
	private AnimationState animationState;
	private float elapsedAnimationTime;

	void Start () 
	{
		animationState = animationTarget[clip.name];
	}
	
	void OnEnable()
	{
		previousTime = Time.realtimeSinceStartup;
		
		elapsedAnimationTime = 0;
	}

	void Update () 
	{
		float deltaTime = Time.realtimeSinceStartup - previousTime;
		
		elapsedAnimationTime += deltaTime;
		
		// E.g. with a length of 2 s, 1.5 s elapsed gives normalizedTime 0.75. Clips that aren't
		// looping keep growing past 1.
		animationState.normalizedTime = elapsedAnimationTime / animationState.length;
		
		if(elapsedAnimationTime >= animationState.length && animationState.wrapMode == WrapMode.Loop)
		{
			elapsedAnimationTime = 0;
		}

		previousTime = Time.realtimeSinceStartup;
	}
}
