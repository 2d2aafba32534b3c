using UnityEngine;

public class TimeBasedShakeTweenProperty : ShakeTweenProperty {
    /// <summary>
    /// -1 lies outside the eased range, so the first tick always shakes.
    /// </summary>
    float _previousEasedTime = -1;

    public TimeBasedShakeTweenProperty(Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod = 1, bool useLocalProperties = false) : base(shakeMagnitude, shakeType, frameMod, useLocalProperties) {}

    public override void prepareForUse() {
        // Reset so a reused tween shakes on its first tick again.
        _previousEasedTime = -1;
        base.prepareForUse();
    }

    //
    // Summary:
    //     Update the TweenProperty based on the totalElapsedTime (which is the time between
    //     tween.start and tween.stop not including pausedTime)
    //
    // Parameters:
    //   totalElapsedTime:
    public override void tick(float totalElapsedTime) {
        // t falls from 1 to 0 over the duration. A tick whose eased value matches the previous
        // one, such as a repeated time, skips the shake step.
        float t = 1 - _easeFunction(totalElapsedTime, 0, 1, _ownerTween.duration);
        if (Mathf.Approximately(_previousEasedTime, t))
            return;
        _previousEasedTime = t;

		base.tick(totalElapsedTime);
    }
}
