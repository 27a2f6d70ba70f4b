/// <summary>
/// Stores the trial flag passed to SetIsTrial in a private static field.
/// </summary>
public static class BuildConfig {

	private static bool isTrial;

	public static void SetIsTrial(bool trial) {
		isTrial = trial;
	}
}
