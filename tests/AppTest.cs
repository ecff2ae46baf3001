using System;
using System.IO;
using CoreGraphics;
using CoreTelephony;
using Foundation;
using MessageUI;
using Twitter;
using UIKit;
using BrilaVan.Utils;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BrilaVan.Tests
{
	/// <summary>
	/// Does the app's part, as the example does: the window, the navigation controller, the app's name; and the
	/// device as shared/JOBS.md has it.
	/// </summary>
	public abstract class AppTest
	{
		protected static readonly NSUserDefaults Defaults = NSUserDefaults.StandardUserDefaults;
		protected readonly UINavigationController Navigation;

		protected AppTest()
		{
			AppInfo.AppName = "Test App";
			MFMailComposeViewController.CanSendMail = true;
			TWTweetComposeViewController.CanSendTweet = true;
			UIDevice.CurrentDevice.Model = "iPhone";
			new CTTelephonyNetworkInfo().SubscriberCellularProvider = new CTCarrier { IsoCountryCode = "us" };
			UIScreen.MainScreen.Bounds = new CGRect(0, 0, 320, 568);
			var window = new UIWindow(UIScreen.MainScreen.Bounds);
			Navigation = new UINavigationController(new UIViewController { Title = AppInfo.AppName });
			window.RootViewController = Navigation;
			window.MakeKeyAndVisible();
		}

		protected UIViewController Vc => Navigation.TopViewController;

		/// <summary>
		/// Runs the action and then the main loop, with the person's answers as input; gives what was shown.
		/// </summary>
		protected static string Run(string answers, Action action)
		{
			var shown = new StringWriter();
			var output = Console.Out;
			Console.SetOut(shown);
			Console.SetIn(new StringReader(answers));
			try
			{
				action();
				NSRunLoop.Main.RunUntil((NSDate)DateTime.Now.AddSeconds(20));
			}
			finally
			{
				Console.SetOut(output);
			}
			return shown.ToString().Replace("\r", "");
		}
	}
}
