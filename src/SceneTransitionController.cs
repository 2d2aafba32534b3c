/*
 * A view shown over scene loads. SceneManager feeds it async loading progress, which it ignores by
 * default.
 */
using UnityEngine;

public abstract class SceneTransitionController : ViewController
{
	public virtual void UpdateLoadingProgress(float progress) {}
}
