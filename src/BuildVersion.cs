/// <summary>
/// Reports the build id as the fixed string "1.0.0" on every call.
/// </summary>
public static class BuildVersion {

	public static string BuildId() {
		return "1.0.0";
	}
}
