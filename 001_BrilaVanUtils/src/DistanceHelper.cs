/*
 * Declares a class that has only an empty default constructor.
 */
using CoreLocation;
using UIKit;

namespace BrilaVan.Utils
{
    public class DistanceHelper
    {					 
        public DistanceHelper()
        {
        }
    }
}
