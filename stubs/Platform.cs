// Stand-in for the device layer and its store licence. There is no licence service here, so the trial stays in force.
public class Platform
{
	public static Platform Main = new Platform();

	public static void Init()
	{
	}

	public bool IsTrialMode()
	{
		return true;
	}
}
