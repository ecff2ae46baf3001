/*
 * Tests BrilaVan's HUD indicator, glass button, dialog rows, in-app purchase manager and tweet
 * helpers on the stubbed device. Each test builds the app through AppTest's constructor, does its
 * action inside Run, and compares the lines the stubs write on standard output with the expected
 * ones. Rows come from pushing a DialogViewController that holds one section; their cells are
 * drawn while Run turns the main loop, so cells are looked up only after Run. The purchase tests
 * steer the stubbed store through its static AnswersPaid and through product ids that
 * AppStore.products does or does not list.
 */
using System.IO;
using System.Linq;
using BrilaVan.Utils;
using Foundation;
using MonoTouch.Dialog;
using Twitter;
using UIKit;
using Xamarin.InAppPurchase;
using Xunit;

namespace BrilaVan.Tests
{
	/// <summary>
	/// Jobs 12-17 of shared/JOBS.md, but the timeline.
	/// </summary>
	public class ControlsTests : AppTest
	{
		/// <summary>
		/// This is the ToString form of the colour SetGreen gives. It is compared as text, rounded
		/// to three decimals.
		/// </summary>
		const string Green = "UIColor(0.498, 0.827, 0.31, 1)";

		/// <summary>
		/// This button counts SetNeedsDisplay calls instead of redrawing, so a test can check that
		/// a change of state asks for exactly one redraw.
		/// </summary>
		class WatchedButton : GlassButton
		{
			public int Redraws;

			public override void SetNeedsDisplay()
			{
				Redraws++;
			}
		}

		/// <summary>
		/// The pushed dialog's rows are drawn on the main loop's next turn, so a caller wraps this
		/// in Run before reading cells or the row lines.
		/// </summary>
		DialogViewController Show(Element element)
		{
			var dialog = new DialogViewController(UITableViewStyle.Grouped, new RootElement("Dialog") { new Section { element } }, true);
			Navigation.PushViewController(dialog, true);
			return dialog;
		}

		[Fact]
		public void IndicatorShowsTheLoadingHudThenHides()
		{
			var shown = Run("", () =>
			{
				Indicator.Show("", "", Vc.View);
				Indicator.Hide();
			});
			// An empty status shows as Loading..., and Show and Hide each log a line and switch
			// the network indicator. With false as the fourth argument, only the HUD line appears.
			Assert.Equal("Show Indicator started\nHUD: Loading...\nnetwork activity indicator: on\nHide Indicator started\nnetwork activity indicator: off\nHUD hidden\n", shown);
			Assert.Equal("HUD: Saving\n", Run("", () => Indicator.Show("Saving", "", Vc.View, false)));
		}

		[Fact]
		public void GlassButtonIsGreenGreysWhenDisabledAndTapsAtTheTouchsEnd()
		{
			var button = new WatchedButton();
			button.SetGreen();
			Assert.Equal(Green, button.BackgroundColor.ToString());
			Assert.Equal(8, (int)button.Layer.CornerRadius);

			button.Enabled = false;
			Assert.Same(UIColor.LightGray, button.BackgroundColor);
			// Disabling greys the button and asks for one redraw; enabling it again gives back the
			// green.
			Assert.Equal(1, button.Redraws);
			button.Enabled = true;
			Assert.Equal(Green, button.BackgroundColor.ToString());

			GlassButton tapped = null;
			button.Tapped += b => tapped = b;
			button.EndTracking(new UITouch(), new UIEvent());
			Assert.Same(button, tapped);
		}

		[Fact]
		public void ButtonRowShowsTheGlassButtonAndTapsThroughIt()
		{
			var row = new BTButtonElement("Start");
			int taps = 0;
			row.Tapped += () => taps++;
			DialogViewController dialog = null;
			Assert.EndsWith("row: [Start]\n", Run("", () => dialog = Show(row)));

			var cell = dialog.TableView.CellAt(NSIndexPath.FromRowSection(0, 0));
			// The glass button sits in the cell's content view, and the end of a touch on it
			// raises the row's Tapped once.
			cell.ContentView.Subviews.OfType<GlassButton>().Single().EndTracking(new UITouch(), new UIEvent());
			Assert.Equal(1, taps);
		}

		[Fact]
		public void ImageStringRowSetsTheAccessoryOnceShown()
		{
			var row = new MyImageStringElement("Photos");
			row.Accessory = UITableViewCellAccessory.Checkmark;
			DialogViewController dialog = null;
			Run("", () => dialog = Show(row));
			var cell = dialog.TableView.CellAt(NSIndexPath.FromRowSection(0, 0));
			// The Checkmark set before the cell existed is not carried into it, but a change made
			// once the row is shown reaches the cell.
			Assert.Equal(UITableViewCellAccessory.None, cell.Accessory);

			row.Accessory = UITableViewCellAccessory.DisclosureIndicator;
			Assert.Equal(UITableViewCellAccessory.DisclosureIndicator, cell.Accessory);
		}

		[Fact]
		public void PurchaseOfALoadedProductIsRefusedByTheUnpaidStore()
		{
			MyInAppPurchaseManager.ServiceName = "Test";
			MyInAppPurchaseManager.FlagItemAsNotPurchased("Pro");
			bool unlocked = false;
			var shown = Run("", () =>
			{
				// AppStore.products lists pro but not gold, so gold comes back invalid and its
				// purchase never reaches the store: that is why exactly one "store: buy" line
				// appears. The pro purchase is refused because AnswersPaid is false, and the
				// restore finds nothing bought, giving a count of 0.
				var manager = new MyInAppPurchaseManager(new[] { "com.company.app.pro", "com.company.app.gold" });
				manager.PurchaseItem("com.company.app.gold", () => unlocked = true);
				manager.PurchaseItem("com.company.app.pro", () => unlocked = true);
				manager.RestoreTransactions(() => unlocked = true);
			});
			Assert.Contains("Products retrieved from Apple\nEvery feature of the app\nReceived invalid products: com.company.app.gold\n", shown);
			Assert.Single(shown.Split('\n'), line => line.StartsWith("store: buy"));
			Assert.Contains("In-App Purchase Error: The payment for com.company.app.pro was not made.", shown);
			Assert.Contains("Transactions complete count = 0", shown);
			Assert.False(unlocked);
			// The refusal leaves the flag as the empty string that FlagItemAsNotPurchased wrote at
			// the start.
			Assert.Equal("", NSUserDefaults.StandardUserDefaults.StringForKey("TestPro"));
		}

		[Fact]
		public void PaidPurchaseIsFlaggedUntilFlaggedAsNotPurchased()
		{
			MyInAppPurchaseManager.ServiceName = "Test";
			bool unlocked = false;
			// AnswersPaid is static and the tests run one at a time, so it is reset in finally to
			// keep every later test on the unpaid store.
			InAppPurchaseManager.AnswersPaid = true;
			try
			{
				Run("", () => new MyInAppPurchaseManager(new[] { "com.company.app.noads" }).PurchaseItem("com.company.app.noads", () => unlocked = true));
			}
			finally
			{
				InAppPurchaseManager.AnswersPaid = false;
			}
			Assert.True(unlocked);
			Assert.Equal("NoAds", NSUserDefaults.StandardUserDefaults.StringForKey("TestNoAds"));
			MyInAppPurchaseManager.FlagItemAsNotPurchased("NoAds");
			Assert.Equal("", NSUserDefaults.StandardUserDefaults.StringForKey("TestNoAds"));
		}

		[Fact]
		public void TweetSheetShowsTheTextAndLinkAndIsDismissedByItsResult()
		{
			// The answer Done dismisses the sheet, so nothing stays presented.
			Assert.Equal("tweet sheet: Hello | http://www.company.example\n", Run("Done", () => TwitterHelper.ComposeSimpleTweet(new UITextView(), Vc, "Hello")));
			Assert.Null(Vc.PresentedViewController);
		}

		[Fact]
		public void OtherTweetSheetsShowTheirLinkAndImageButNeedAnAccount()
		{
			Assert.Equal("tweet sheet: Hi | http://www.company.example\n", Run("", () => TwitterHelper.ComposeSimpleTweet(Vc, "Hi")));
			// With no answer on the input, the sheet stays presented.
			Assert.NotNull(Vc.PresentedViewController);

			// An empty photo.png in the bundle is enough for UIImage.FromBundle to find it, so the
			// sheet shows the image's name.
			File.WriteAllBytes(Path.Combine(NSBundle.MainBundle.BundlePath, "photo.png"), new byte[0]);
			var shown = Run("Cancelled", () => TwitterHelper.ComposeTweet(Vc, "Look", "http://look.example", "photo.png"));
			Assert.Equal("tweet sheet: Look | http://look.example | image photo.png\n", shown);

			TWTweetComposeViewController.CanSendTweet = false;
			// When no tweet can be sent, the helper shows nothing at all.
			Assert.Equal("", Run("", () => TwitterHelper.ComposeSimpleTweet(Vc, "Hi")));
		}
	}
}
