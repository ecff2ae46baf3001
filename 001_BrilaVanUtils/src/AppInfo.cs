namespace BrilaVan.Utils
{
	/// <summary>
	/// Facts about the app that uses the library, set by the app at its start.
	/// </summary>
	public static class AppInfo
	{
		public static string AppName { get; set; }
	}
}
