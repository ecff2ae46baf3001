/*
 * Shows a blocking progress HUD with a black mask and sets the status bar network activity
 * indicator. Empty text is replaced by the localized LOADING string. The shorter Show overload
 * turns the network indicator on, and Hide always turns it off before dismissing the HUD.
 */
using Foundation;
using UIKit;
using CoreGraphics;
using BigTed;

namespace BrilaVan.Utils
{  
	public static class Indicator 
	{
		public static void Show(string text, string comment, UIView view) 
		{
			Show(text, comment, view, true);
		}
		
		public static void Show(string text, string comment, UIView view, bool showNetworkIndicator) 
		{ 
            if (text == "") 
            {
                Log.Write("Show Indicator started");
                text = Locali.Say("LOADING"); 
                comment = "Load indicator";
            }
            BTProgressHUD.ShowContinuousProgress(text, ProgressHUD.MaskType.Black); 
            UIApplication.SharedApplication.NetworkActivityIndicatorVisible = showNetworkIndicator;
             
		}
		
		public static void Hide() 
		{    
            Log.Write("Hide Indicator started");
            UIApplication.SharedApplication.NetworkActivityIndicatorVisible = false;
            BTProgressHUD.Dismiss();
		}    

	}
}
