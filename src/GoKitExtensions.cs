using UnityEngine;

public static class GoKitExtensions {

	//
	// Summary:
	//     Tweens the Transform shake amount based on time using the specified duration and
	//     ease type.
	//
	// Parameters:
	//   self:
	//
	//   duration:
	//     Duration.
	//
	//   shakeMagnitude:
	//
	//   shakeType:
	//
	//   frameMod:
	//
	//   useLocalProperties:
	public static GoTween shakeTimeBased(this Transform self, float duration, Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false) {
		// Wraps a time-based shake property in a config. frameMod and useLocalProperties pass
		// through unchanged, and the tween from Go.to is returned so callers can wait on or stop
		// it.
		var config = new GoTweenConfig();
		TimeBasedShakeTweenProperty property = new TimeBasedShakeTweenProperty(shakeMagnitude, shakeType, frameMod, useLocalProperties);
		config.addTweenProperty(property);
		return Go.to(self, duration, config);
	}

}
