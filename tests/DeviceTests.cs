/*
 * Tests BrilaVan's device helpers on the stubbed device: the rating prompt, dialling, mail,
 * website, calendar, notifications, the map control, screen and hardware model, sound, settings,
 * analytics and the crash hook. Each test arranges state through the stubs' settable statics, such
 * as the device model, the SIM carrier, the screen bounds and whether mail can be sent. It then
 * runs the helper inside Run, with the person's answers as input lines, and checks the output
 * lines. NSUserDefaults is shared by all tests, so a test that counts on empty keys removes them
 * first. Calls into libc set the hardware model string and read a signal's handler before and
 * after the crash hook.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using BrilaVan.Utils;
using BrilaVan.Utils.Analytics;
using CoreGraphics;
using CoreTelephony;
using Jaldelin.Extensions.Common;
using MapKit;
using MessageUI;
using UIKit;
using Xunit;

namespace BrilaVan.Tests
{
	/// <summary>
	/// Jobs 1-11 and 18 of shared/JOBS.md.
	/// </summary>
	public class DeviceTests : AppTest
	{
		/// <summary>
		/// With overwrite set to 1, each call replaces the variable's earlier value.
		/// </summary>
		[DllImport("libc")]
		static extern int setenv(string name, string value, int overwrite);

		/// <summary>
		/// With a null new action, this only copies the current handler into the buffer. On Linux
		/// the handler pointer is the first field of struct sigaction, and 512 bytes is more than
		/// that struct needs.
		/// </summary>
		[DllImport("libc")]
		static extern int sigaction(int signal, IntPtr action, IntPtr oldAction);

		[Fact]
		public void RatingAlertComesAtTheTenthLaunchAndNotOnceAsked()
		{
			// Both keys are cleared so that the launch count starts from nothing, whatever earlier
			// tests stored.
			Defaults.RemoveObject("Number Of Launches");
			Defaults.RemoveObject("Asked For Rating");
			var counted = Run("", () =>
			{
				// Eight ShowDialog calls and one SaveLaunchesCount leave the count at 9 with no
				// alert, so the next ShowDialog, the tenth launch, is the one that asks.
				for (int launch = 1; launch < 9; launch++)
					AskForRating.ShowDialog(42);
				AskForRating.SaveLaunchesCount();
			});
			Assert.Equal("", counted);
			Assert.Equal(9, (int)Defaults.IntForKey("Number Of Launches"));

			// The answer 1 picks "Yes, rate it", which opens the store's review page for app id
			// 42.
			var tenth = Run("1", () => AskForRating.ShowDialog(42));
			Assert.Contains("alert: Rate this app | If you enjoy Test App, would you take a moment to rate it? | [0 No, send feedback] [1 Yes, rate it]", tenth);
			Assert.Contains("opened: http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=42&", tenth);
			// Once the person has been asked, ShowDialog shows nothing more.
			Assert.Equal("", Run("", () => AskForRating.ShowDialog(42)));
		}

		[Fact]
		public void RatingAlertsNoDraftsTheFeedbackMail()
		{
			var shown = Run("0", () => AskForRating.ShowFeedbackEmail(Vc));
			// The draft's subject is built from the app name that AppTest sets.
			Assert.EndsWith("mail draft: to info@company.example | Feedback for Test App | \n", shown);
		}

		[Fact]
		public void DialNumberCalls()
		{
			Assert.Equal("opened: tel://555-0100\n", Run("", () => DeviceIntegration.DialNumber("555-0100")));
		}

		[Fact]
		public void DialNumberWithoutSimAsksFirstAndWithoutPhoneRefuses()
		{
			// No carrier stands for no SIM. The helper then asks first, and the answer 1 goes on
			// to dial.
			new CTTelephonyNetworkInfo().SubscriberCellularProvider = null;
			var noSim = Run("1", () => DeviceIntegration.DialNumber("555-0100"));
			Assert.StartsWith("alert: Connection problem |", noSim);
			Assert.EndsWith("opened: tel://555-0100\n", noSim);

			// On an iPod touch, the stub's CanOpenUrl refuses tel: URLs, so the helper shows a
			// refusal alert instead.
			UIDevice.CurrentDevice.Model = "iPod touch";
			Assert.StartsWith("alert: Unable to make a phone call |", Run("", () => DeviceIntegration.DialNumber("555-0100")));
		}

		[Fact]
		public void MailShowsTheDraft()
		{
			var shown = Run("Sent", () => DeviceIntegration.DoSimpleEmail("ann@mail.example", "Hello", "Hi Ann", Vc, false));
			Assert.Equal("mail draft: to ann@mail.example | Hello | Hi Ann\n", shown);
			// The answer Sent closes the mail sheet.
			Assert.Null(Vc.PresentedViewController);
		}

		[Fact]
		public void MailThatFailsOrCantBeWrittenSaysSoAndDoEmailTellsTheCaller()
		{
			var failed = Run("Failed", () => DeviceIntegration.DoSimpleHTMLEmail("ann@mail.example", "Hello", "<b>Hi</b>", Vc));
			// A Failed result adds an alert with an empty message and one OK button.
			Assert.Equal("mail draft: to ann@mail.example | Hello | <b>Hi</b> | HTML\nalert: The email was not sent |  | [0 OK]\n", failed);

			var result = MFMailComposeResult.Cancelled;
			// DoEmail passes the sheet's result to the caller's handler, here Saved.
			Run("Saved", () => DeviceIntegration.DoEmail("ann@mail.example", "Hello", "Hi", "Bob", (sender, e) => result = e.Result, Vc));
			Assert.Equal(MFMailComposeResult.Saved, result);

			MFMailComposeViewController.CanSendMail = false;
			Assert.StartsWith("alert: Unable to open mail |", Run("", () => DeviceIntegration.DoSimpleEmail("ann@mail.example", "Hello", "Hi", Vc, false)));
		}

		[Fact]
		public void WebsiteOpens()
		{
			Assert.Equal("opened: http://www.company.example\n", Run("", () => DeviceIntegration.GoToWebsite("http://www.company.example")));
		}

		[Fact]
		public void CalendarEventIsSavedWhenAllowedElseTheAlert()
		{
			var start = new DateTime(2026, 12, 24, 18, 0, 0);
			// The answer 1 grants calendar access and the event is saved; 0 refuses it, and the
			// helper explains in an alert.
			var allowed = Run("1", () => DeviceIntegration.CreateCalendarEvent(start, start.AddHours(2), "Dinner", "Home"));
			Assert.EndsWith("calendar event saved: Dinner | Home | 2026-12-24 18:00 - 2026-12-24 20:00 | Calendar\n", allowed);

			var refused = Run("0", () => DeviceIntegration.CreateCalendarEvent(start, start.AddHours(2), "Dinner", "Home"));
			Assert.EndsWith("alert: Problem | Allow access to your calendar in Settings to add the event. | [0 Close]\n", refused);
		}

		[Fact]
		public void NotificationIsScheduledAndReplacesTheOneWithItsId()
		{
			var shown = Run("", () => DeviceIntegration.ScheduleLocalNotification(new DateTime(2026, 12, 24, 8, 0, 0), "Tea is ready", "tea", "Tea"));
			// The last argument, Tea, gives the title "Tea timer", and the id tea is kept in
			// UserInfo so that a later notification with the same id can find this one.
			Assert.Equal("notification scheduled: Tea timer | Tea is ready | View | at 2026-12-24 08:00 | sound tick.aif | id tea\n", shown);

			Assert.Contains("notification cancelled:", Run("", () => DeviceIntegration.ScheduleLocalNotification(DateTime.Now, "Again", "tea", "Tea")));
			// Scheduling again with the same id cancels the earlier notification, leaving only one
			// with that id.
			Assert.Single(UIApplication.SharedApplication.ScheduledLocalNotifications, n => n.UserInfo["id"].ToString() == "tea");
		}

		[Fact]
		public void MapSegmentsSwitchTheMapType()
		{
			var map = new MKMapView { Frame = new CGRect(0, 0, 320, 568) };
			DeviceIntegration.CreateMapSegmentedControl(map);
			var control = map.Subviews.OfType<UISegmentedControl>().Single();
			// The control is placed by layout constraints on the map, which the stub applies at
			// once, giving this origin on a 320x568 map.
			Assert.Equal((94, 459), ((int)control.Frame.X, (int)control.Frame.Y));
			var shown = Run("", () =>
			{
				// Segment 1 selects Satellite and segment 0 Standard, and each change is logged
				// once.
				control.SelectedSegment = 1;
				control.SendActionForControlEvents(UIControlEvent.ValueChanged);
				control.SelectedSegment = 0;
				control.SendActionForControlEvents(UIControlEvent.ValueChanged);
			});
			Assert.Equal("map type: Satellite\nmap type: Standard\n", shown);
		}

		[Fact]
		public void DeviceIsTallAndItsModelIsKnown()
		{
			// A screen 568 points high counts as tall, and a 480-point one does not.
			Assert.True(DeviceIntegration.IsTall);
			UIScreen.MainScreen.Bounds = new CGRect(0, 0, 320, 480);
			Assert.False(DeviceIntegration.IsTall);

			// Version is read after each setenv and follows the new machine string, for example
			// iPhone6,1 gives iPhone5SGlobal and iPad3,4 gives iPad4.
			setenv("IOS_HW_MACHINE", "iPhone6,1", 1);
			Assert.Equal(IOSDeviceHardware.IOSHardware.iPhone5SGlobal, IOSDeviceHardware.Version);
			setenv("IOS_HW_MACHINE", "iPhone7,2", 1);
			Assert.Equal(IOSDeviceHardware.IOSHardware.iPhone6, IOSDeviceHardware.Version);
			setenv("IOS_HW_MACHINE", "iPad4,4", 1);
			Assert.Equal(IOSDeviceHardware.IOSHardware.iPadMini2G, IOSDeviceHardware.Version);
			setenv("IOS_HW_MACHINE", "iPad4,1", 1);
			Assert.Equal(IOSDeviceHardware.IOSHardware.iPadAir, IOSDeviceHardware.Version);
			setenv("IOS_HW_MACHINE", "iPad3,4", 1);
			Assert.Equal(IOSDeviceHardware.IOSHardware.iPad4, IOSDeviceHardware.Version);
		}

		[Fact]
		public void SoundPlays()
		{
			Assert.Equal("sound: tick.aif\n", Run("", () => DeviceIntegration.PlaySound("tick.aif")));
		}

		[Fact]
		public void SettingsAreStoredAsText()
		{
			Settings.SetSetting("units", "metric");
			CurrentLocationHelper.CurrentLatitude = 51.5;
			Assert.Equal("metric", Defaults.StringForKey("units"));
			// The latitude is stored as the double's text in the current culture, so the expected
			// value is formatted the same way.
			Assert.Equal(51.5.ToString(), Defaults.StringForKey("currentLatitude"));
		}

		[Fact]
		public void AnalyticsSessionStartsOnceAndEventsAreLogged()
		{
			var shown = Run("", () =>
			{
				Flurry.StartSession("KEY1");
				Flurry.StartSession("KEY2");
				Flurry.LogEvent("opened");
				Flurry.LogEventSplitTest("first");
				Flurry.LogEventSplitTest("second");
			});
			// Only the first StartSession reaches the analytics, and of the two split-test events
			// only the second is logged.
			Assert.Equal("analytics session started: KEY1\nanalytics event: opened\nanalytics event: second\n", shown);
		}

		[Fact]
		public void CrashHookRunsTheCodeAndKeepsTheSignalHandlers()
		{
			// On Linux on x86 and ARM, signal 10 is SIGUSR1.
			const int signal = 10;
			IntPtr before = Marshal.AllocHGlobal(512), inside = Marshal.AllocHGlobal(512), after = Marshal.AllocHGlobal(512);
			sigaction(signal, IntPtr.Zero, before);
			bool ran = false;
			CrashReporting.HookCrashReporterWithMono(() =>
			{
				// The buffer is zeroed so that only the handler field is set, to SIG_IGN, which is
				// 1.
				Marshal.Copy(new byte[512], 0, inside, 512);
				Marshal.WriteIntPtr(inside, (IntPtr)1); // SIG_IGN
				sigaction(signal, inside, IntPtr.Zero);
				ran = true;
			});
			sigaction(signal, IntPtr.Zero, after);
			Assert.True(ran);
			// The hook puts back the handler that was in place before, so the code's change to
			// SIG_IGN does not last.
			Assert.Equal(Marshal.ReadIntPtr(before), Marshal.ReadIntPtr(after));
			Assert.NotEqual((IntPtr)1, Marshal.ReadIntPtr(after));
		}
	}
}
