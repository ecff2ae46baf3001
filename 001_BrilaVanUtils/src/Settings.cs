/*
 * Saves a value in NSUserDefaults as its ToString text, or null when the value is null, then
 * synchronizes.
 */
using Foundation;

namespace BrilaVan.Utils
{
    public class Settings
    {
        public Settings()
        {
        }

        public static void SetSetting(string key, object value)
        {
            NSUserDefaults.StandardUserDefaults.SetString(value == null ? null : value.ToString(), key);
            NSUserDefaults.StandardUserDefaults.Synchronize();
        }
    }
}
