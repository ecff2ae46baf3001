using Foundation;

namespace BrilaVan.Utils
{
	/// <summary>
	/// The app's texts in the user's language.
	/// </summary>
	public static class Locali
	{
		/// <summary>
		/// The main bundle's localized string for the key, formatted with the args.
		/// </summary>
		public static string Say(string key, params object[] args)
		{
			return string.Format(NSBundle.MainBundle.LocalizedString(key, key, null), args);
		}
	}
}
