/*
 * Destroys its GameObject on the first Update in which the Animation is not playing, including
 * when it never started.
 */
using UnityEngine;

public class DestroyObjectOnAnimationEnd : MonoBehaviour {


	#region Editor	

	public Animation animationTarget;

	#endregion


	private void Awake () {
		if (animationTarget == null) {
			animationTarget = GetComponent<Animation>();
		}
	}

	private void Update () {
		if (!animationTarget.isPlaying) {
			Destroy(gameObject);
		}
	}
}
