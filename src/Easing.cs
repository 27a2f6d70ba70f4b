public static class Easing {

	/// <summary>
	/// The value between start and end at time t of duration.
	/// </summary>
	public static float Ease(float start, float end, float duration, float t, EaseType type) {
		return start + (end - start) * (t / duration);
	}
}
