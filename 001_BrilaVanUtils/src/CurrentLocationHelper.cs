/*
 * Stores the current coordinates. The write-only static CurrentLatitude and CurrentLongitude
 * properties each pass their value to Settings.SetSetting, which saves it as a string under the
 * key currentLatitude or currentLongitude.
 */
using CoreLocation;
using UIKit;
using Foundation;

namespace BrilaVan.Utils
{
	public class CurrentLocationHelper
	{
		static CLLocationManager reqLocManager;

        public static double CurrentLatitude
        {
            set
            {
                Settings.SetSetting("currentLatitude", value);
            }
        }

        public static double CurrentLongitude
        {
            set
            {
                Settings.SetSetting("currentLongitude", value);
            }
        }

        static double currentLatitude;
        static double currentLongitude;

		public CurrentLocationHelper()
		{
		}
	}
}
