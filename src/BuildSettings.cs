// This source is the free build: the full version is sold through the upsell.
public static class BuildSettings
{
	public const bool FREE_VERSION = true;
	public const bool DEV_BUILD = false;

	// Store package ids, opened as market://details?id=...
	public static string GetAppId()
	{
		return "com.example.game.free";
	}

	public static string GetPaidAppId()
	{
		return "com.example.game";
	}
}
