// The example app: it does an iOS app's part (the window, the navigation controller, the app's name) and
// runs the job that its arguments name, then the main loop until nothing is left to do.
using System;
using System.Globalization;
using System.Linq;
using BrilaVan.Marketing;
using BrilaVan.Utils;
using BrilaVan.Utils.Analytics;
using Foundation;
using Jaldelin.Extensions.Common;
using MapKit;
using MonoTouch.Dialog;
using UIKit;

static class Program
{
	/// <summary>
	/// The help text printed when no job is given; the switch in Run, not this list, decides what
	/// runs. One entry may join several jobs with a bar, and html-mail and split appear only in
	/// brackets.
	/// </summary>
	static readonly string[] Jobs =
	{
		"rate <appStoreId>                      one launch: counts it, from the 10th the rating alert",
		"launch-count | feedback | review       AskForRating.SaveLaunchesCount, ShowFeedbackEmail, ShowRatingDialog",
		"call <number>                          DeviceIntegration.DialNumber",
		"mail <to> <subject> <body>             DoSimpleEmail (html-mail: DoSimpleHTMLEmail)",
		"signed-mail <to> <subject> <body> <signature>   DoEmail with the app's finished handler",
		"website <url>                          GoToWebsite",
		"calendar <title> <location> <start> <end>       CreateCalendarEvent",
		"notify <date> <text> <id> <field>      ScheduleLocalNotification",
		"map <segment>...                       CreateMapSegmentedControl, then the segments chosen",
		"device                                 IsTall and IOSDeviceHardware.Version",
		"sound <file>                           PlaySound",
		"setting <key> <value> | location <latitude> <longitude>",
		"analytics <key> <event>...             Flurry.StartSession, LogEvent (split: LogEventSplitTest)",
		"busy [text]                            Indicator.Show, then Hide",
		"glass <caption> [off|on|tap]...        a green GlassButton",
		"button-row <caption>                   a BTButtonElement shown in a dialog, then tapped",
		"image-row <caption> <accessory>        a MyImageStringElement shown, then its accessory set",
		"purchase <productId>... | restore      MyInAppPurchaseManager",
		"tweet <text> | tweet-text <text> | tweet-link <text> <link> <image>   TwitterHelper's sheets",
		"timeline                               TwitterHelper.PublicTimeline",
		"crash                                  CrashReporting.HookCrashReporterWithMono",
		"nag <appId>                            NagMessageService.ShowNagMessageIfAvailable",
		"more-apps <appId> [all] [color:r,g,b] [inset:N] [tap:row] [refresh]   NagMessageService.ShowMoreApps",
	};

	/// <summary>
	/// The app's root navigation controller, set once in Main before Run. Jobs present from its top
	/// controller and push dialogs onto it, and ShowMoreApps reads its top after the service has
	/// pushed.
	/// </summary>
	static UINavigationController navigation;

	/// <summary>
	/// With no arguments it only prints the job list and builds no UI. Otherwise the app name is
	/// set first because the root controller's title is read from it, and the job runs before the
	/// main loop so that work it posts to the main thread runs afterwards.
	/// </summary>
	static void Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.WriteLine("dotnet run --project example -- <job> ..., where the job is one of:");
			Array.ForEach(Jobs, job => Console.WriteLine("  " + job));
			return;
		}
		AppInfo.AppName = "BrilaVan Example";
		var window = new UIWindow(UIScreen.MainScreen.Bounds);
		navigation = new UINavigationController(new UIViewController { Title = AppInfo.AppName });
		window.RootViewController = navigation;
		window.MakeKeyAndVisible();
		// The first argument names the job and the rest are its arguments: sound beep.wav gives
		// job sound and a = [beep.wav].
		Run(args[0], args.Skip(1).ToArray());
		RunMainLoop();
	}

	static void RunMainLoop()
	{
		// Runs posted main-thread work for at most 30 seconds; with the Foundation this program
		// uses, it also returns earlier once the loop goes idle.
		NSRunLoop.Main.RunUntil((NSDate)DateTime.Now.AddSeconds(30));
	}

	static DateTime Date(string text)
	{
		// Invariant culture makes the same text give the same date under any machine locale; text
		// that is not a date throws FormatException.
		return DateTime.Parse(text, CultureInfo.InvariantCulture);
	}

	static void Run(string job, string[] a)
	{
		// Run is called once, from Main, so this is the root controller made there. Arguments are
		// indexed directly, so too few of them throw IndexOutOfRangeException.
		var vc = navigation.TopViewController;
		switch (job)
		{
			case "rate": AskForRating.ShowDialog(int.Parse(a[0])); break;
			case "launch-count": AskForRating.SaveLaunchesCount(); break;
			case "feedback": AskForRating.ShowFeedbackEmail(vc); break;
			case "review": AskForRating.ShowRatingDialog(); break;
			case "call": DeviceIntegration.DialNumber(a[0]); break;
			case "mail": DeviceIntegration.DoSimpleEmail(a[0], a[1], a[2], vc, false); break;
			case "html-mail": DeviceIntegration.DoSimpleHTMLEmail(a[0], a[1], a[2], vc); break;
			case "signed-mail":
				DeviceIntegration.DoEmail(a[0], a[1], a[2], a[3], (sender, e) => Console.WriteLine("the app's handler: " + e.Result), vc);
				break;
			case "website": DeviceIntegration.GoToWebsite(a[0]); break;
			case "calendar": DeviceIntegration.CreateCalendarEvent(Date(a[2]), Date(a[3]), a[0], a[1]); break;
			case "notify": DeviceIntegration.ScheduleLocalNotification(Date(a[0]), a[1], a[2], a[3]); break;
			case "map":
				var map = new MKMapView { Frame = UIScreen.MainScreen.Bounds };
				DeviceIntegration.CreateMapSegmentedControl(map);
				// Single throws unless the call added exactly one segmented control to the map.
				// Each argument then selects a segment and raises ValueChanged as a tap would: map
				// 2 0 picks segment 2, then 0.
				var control = map.Subviews.OfType<UISegmentedControl>().Single();
				Console.WriteLine("control at: " + control.Frame.X + ", " + control.Frame.Y);
				foreach (var segment in a)
				{
					control.SelectedSegment = int.Parse(segment);
					control.SendActionForControlEvents(UIControlEvent.ValueChanged);
				}
				break;
			case "device":
				Console.WriteLine("tall screen: " + DeviceIntegration.IsTall);
				Console.WriteLine("hardware: " + IOSDeviceHardware.Version);
				break;
			case "sound": DeviceIntegration.PlaySound(a[0]); break;
			case "setting": Settings.SetSetting(a[0], a[1]); break;
			case "location":
				CurrentLocationHelper.CurrentLatitude = double.Parse(a[0], CultureInfo.InvariantCulture);
				CurrentLocationHelper.CurrentLongitude = double.Parse(a[1], CultureInfo.InvariantCulture);
				break;
			case "analytics":
				Flurry.StartSession(a[0]);
				Array.ForEach(a.Skip(1).ToArray(), Flurry.LogEvent);
				break;
			case "split": Array.ForEach(a, Flurry.LogEventSplitTest); break;
			case "busy":
				// Without an argument the text is empty; the indicator is hidden at once, before
				// the main loop runs.
				Indicator.Show(a.FirstOrDefault() ?? "", "", vc.View);
				Indicator.Hide();
				break;
			case "glass":
				var button = new GlassButton();
				button.SetGreen();
				button.Tapped += tapped => Console.WriteLine("tapped: " + tapped.Title(UIControlState.Normal));
				button.SetTitle(a[0], UIControlState.Normal);
				Console.WriteLine("colour: " + button.BackgroundColor);
				// Each step either taps, through EndTracking, or sets Enabled: on enables and any
				// other word disables. So glass Go off tap on disables, taps, then enables,
				// printing the colour after each step.
				foreach (var step in a.Skip(1))
				{
					if (step == "tap")
						button.EndTracking(new UITouch(), new UIEvent());
					else
						button.Enabled = step == "on";
					Console.WriteLine("colour: " + button.BackgroundColor + ", enabled: " + button.Enabled);
				}
				break;
			case "button-row":
				var row = new BTButtonElement(a[0]);
				row.Tapped += () => Console.WriteLine("row tapped: " + a[0]);
				var dialog = new DialogViewController(UITableViewStyle.Grouped, new RootElement(AppInfo.AppName) { new Section { row } }, true);
				navigation.PushViewController(dialog, true);
				// The loop lets the dialog load its table and make the cell for row 0. That cell's
				// GlassButton is then found and its tracking ended as a tap; Single throws unless
				// the cell holds exactly one.
				RunMainLoop();
				var glass = dialog.TableView.CellAt(NSIndexPath.FromRowSection(0, 0)).ContentView.Subviews.OfType<GlassButton>().Single();
				glass.EndTracking(new UITouch(), new UIEvent());
				break;
			case "image-row":
				var element = new MyImageStringElement(a[0]);
				// The text must name a UITableViewCellAccessory member, such as Checkmark, or
				// Enum.Parse throws.
				var accessory = Enum.Parse<UITableViewCellAccessory>(a[1]);
				element.Accessory = accessory;
				navigation.PushViewController(new DialogViewController(UITableViewStyle.Grouped, new RootElement(AppInfo.AppName) { new Section { element } }, true), true);
				RunMainLoop();
				// Set again after the loop has made the row's cell, so the accessory is applied
				// both before a cell exists and while one is shown.
				element.Accessory = accessory;
				break;
			case "purchase":
				MyInAppPurchaseManager.ServiceName = AppInfo.AppName;
				// All arguments go to the manager as product ids, and only the first is bought.
				new MyInAppPurchaseManager(a).PurchaseItem(a[0], () => Console.WriteLine("the app unlocks " + a[0]));
				break;
			case "restore":
				MyInAppPurchaseManager.ServiceName = AppInfo.AppName;
				new MyInAppPurchaseManager(new string[0]).RestoreTransactions(() => Console.WriteLine("the app unlocks the restored purchase"));
				break;
			case "tweet": TwitterHelper.ComposeSimpleTweet(new UITextView(), vc, a[0]); break;
			case "tweet-text": TwitterHelper.ComposeSimpleTweet(vc, a[0]); break;
			case "tweet-link": TwitterHelper.ComposeTweet(vc, a[0], a[1], a[2]); break;
			case "timeline": TwitterHelper.PublicTimeline(new UITextView(), vc.View); break;
			case "crash": CrashReporting.HookCrashReporterWithMono(() => Console.WriteLine("the crash reporter starts")); break;
			case "nag": NagMessageService.ShowNagMessageIfAvailable(a[0], navigation); break;
			// Each option after the app id is split at its colons into its first and last parts,
			// and a word without a colon maps to itself: all gives all to all, and inset:20 gives
			// inset to 20. A repeated name throws ArgumentException.
			case "more-apps": ShowMoreApps(a[0], a.Skip(1).ToDictionary(o => o.Split(':')[0], o => o.Split(':').Last())); break;
			default: Console.WriteLine("no such job: " + job + "; run with no arguments for the list"); break;
		}
	}

	/// <summary>
	/// Inset padding is on only when an inset option is given, with height 0 otherwise. A colour
	/// option holds three comma-separated components from 0 to 255, such as color:255,128,0, and is
	/// passed for both colour arguments.
	/// </summary>
	static void ShowMoreApps(string appId, System.Collections.Generic.Dictionary<string, string> options)
	{
		bool all = options.ContainsKey("all"), padding = options.TryGetValue("inset", out var inset);
		int insetHeight = padding ? int.Parse(inset) : 0;
		if (options.TryGetValue("color", out var rgb))
		{
			var c = rgb.Split(',').Select(int.Parse).ToArray();
			var color = UIColor.FromRGB(c[0], c[1], c[2]);
			NagMessageService.ShowMoreApps(appId, all, navigation, padding, color, color, insetHeight);
		}
		else
			NagMessageService.ShowMoreApps(appId, all, navigation, padding, insetHeight);
		RunMainLoop();
		// After the loop, the top controller is whatever the service pushed. When that is not a
		// DialogViewController, shown is null and both refresh and tap are skipped. The option
		// tap:N selects row N of section 0.
		var shown = navigation.TopViewController as DialogViewController;
		if (options.ContainsKey("refresh"))
			shown?.TriggerRefresh();
		if (options.TryGetValue("tap", out var tap))
			shown?.Selected(NSIndexPath.FromRowSection(int.Parse(tap), 0));
	}
}
