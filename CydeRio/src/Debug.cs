/// <summary>
/// The game's log: forwards to the engine's log. While disabled (production servers) plain
/// messages and warnings are dropped; errors and exceptions always pass, so error reporting keeps
/// working.
/// </summary>
public static class Debug
{
	public static bool Enabled = true;

	public static void Log(object message)
	{
		if (Enabled)
		{
			UnityEngine.Debug.Log(message);
		}
	}

	public static void LogWarning(object message)
	{
		if (Enabled)
		{
			UnityEngine.Debug.LogWarning(message);
		}
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}

	public static void LogException(System.Exception exception)
	{
		UnityEngine.Debug.LogException(exception);
	}
}
