/// <summary>
/// Debug switch the server reads when it sends player states.
/// </summary>
public static class DebugTMC
{
	public static bool showPlayerNetShadow = true;

}
