/*
 * Tests the nag message, More Apps list and tweet timeline features against a local web server on
 * port 5081. xUnit builds a new instance for each test, so each test gets its own server, started
 * in InitializeAsync and disposed in DisposeAsync. Some tests stop that server early to exercise
 * the failure paths. Each check compares the text that Run returns for the work it wraps.
 */
using System;
using System.Threading.Tasks;
using BrilaVan.Marketing;
using BrilaVan.Utils;
using Foundation;
using Microsoft.AspNetCore.Builder;
using MonoTouch.Dialog;
using UIKit;
using Xunit;

namespace BrilaVan.Tests
{
	/// <summary>
	/// Jobs 19 and 20 and the tweet timeline, against the stand-in server in stubs/Server, started here and
	/// reached through http_proxy as the example reaches it.
	/// </summary>
	public class ServiceTests : AppTest, IAsyncLifetime
	{
		/// <summary>
		/// Shared by the server address and the proxy address, so both must change together.
		/// </summary>
		const string Port = "5081";
		const string LastChecked = "Last Checked Nag Message Date";
		readonly WebApplication server = Server.Build("http://127.0.0.1:" + Port);

		/// <summary>
		/// A static constructor runs before the first instance is built, so http_proxy already
		/// points at the local server before any test sends a request; it is set for the whole
		/// process.
		/// </summary>
		static ServiceTests()
		{
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
		}

		public Task InitializeAsync()
		{
			return server.StartAsync();
		}

		public async Task DisposeAsync()
		{
			await server.DisposeAsync();
		}

		[Fact]
		public void NagMessageIsShownAndItsLinkOpens()
		{
			var shown = Run("1", () => NagMessageService.ShowNagMessageIfAvailable("demo", Navigation));
			Assert.Equal("alert:  | BrilaVan Notes 2 is out: try it free for a week. | [0 Cancel] [1 Open]\nopened: http://apps.company.example/notes\n", shown);
		}

		[Fact]
		public void NagMessageIsAskedForSinceTheLastCheck()
		{
			// A past last-check date makes the service ask for messages posted since then.
			Defaults.SetString("2025-01-01", LastChecked);
			Assert.Equal("alert:  | The news app now has a dark mode. | [0 OK]\n", Run("", () => NagMessageService.ShowNagMessageIfAvailable("news", Navigation)));
			// After a check the stored date moves to today's UTC date, so the repeat call that
			// follows finds nothing new and shows no alert.
			Assert.StartsWith(DateTime.UtcNow.ToString("yyyy-MM-dd"), Defaults.StringForKey(LastChecked));
			Assert.Equal("", Run("", () => NagMessageService.ShowNagMessageIfAvailable("news", Navigation)));
		}

		[Fact]
		public async Task NothingIsShownOrLoadedWithTheServerDown()
		{
			// With the server stopped, the nag check fails without any output, while the More Apps
			// list reports the failure in an alert.
			await server.StopAsync();
			Defaults.SetString("2025-01-01", LastChecked);
			Assert.Equal("", Run("", () => NagMessageService.ShowNagMessageIfAvailable("news", Navigation)));
			Assert.Equal("alert:  | Unable to load the list of apps. | [0 OK]\n", Run("", () => NagMessageService.ShowMoreApps("demo", false, Navigation, false, 0)));
		}

		[Fact]
		public void MoreAppsListsTheOtherAppsAndOpensTheTappedOne()
		{
			Assert.Equal("pushed: More Apps\nrow: BrilaVan Notes\nrow: Tea Timer\n", Run("", () => NagMessageService.ShowMoreApps("demo", false, Navigation, false, 0)));
			var controller = Assert.IsType<MoreAppsViewController>(Navigation.TopViewController);
			// Row 1 of section 0 is the second row, Tea Timer, so its link is the one opened.
			Assert.Equal("opened: http://apps.company.example/timer\n", Run("", () => controller.Selected(NSIndexPath.FromRowSection(1, 0))));
			// Tapping a row must also clear its selection.
			Assert.Null(controller.TableView.IndexPathForSelectedRow);
			Assert.Equal("refreshing: More Apps\nrefreshed: More Apps\nrow: BrilaVan Notes\nrow: Tea Timer\n", Run("", controller.TriggerRefresh));
		}

		[Fact]
		public void MoreAppsWithUnpublishedAppsColoursAndPadding()
		{
			var color = UIColor.FromRGB(10, 20, 30);
			var tint = UIColor.FromRGB(200, 0, 0);
			// The calling app, notes, is left out of the list, and the last argument, 49, becomes
			// the bottom inset checked below.
			var shown = Run("", () => NagMessageService.ShowMoreApps("notes", true, Navigation, true, color, tint, 49));
			Assert.Equal("pushed: More Apps\nrow: BrilaVan Demo\nrow: Tea Timer\nrow: Trail Maps\n", shown);

			var table = Assert.IsType<GroupedTableWithBackgroundView>(((DialogViewController)Navigation.TopViewController).TableView);
			Assert.Same(color, table.BackgroundColor);
			Assert.Same(tint, Navigation.NavigationBar.TintColor);
			Assert.Equal(49, (int)table.ContentInset.Bottom);
			var cell = Assert.IsType<NewsCell>(table.CellAt(NSIndexPath.FromRowSection(0, 0)));
			// Each custom cell must span the table's content width.
			Assert.Equal(table.CellContentWidth, cell.ContentView.Frame.Width);
		}

		[Fact]
		public void TimelineShowsTheTweetsThatTheSearchFinds()
		{
			var display = new UITextView();
			var shown = Run("", () => TwitterHelper.PublicTimeline(display, Vc.View));
			Assert.Equal("#BrilaVan Notes 2 is out\n\nLoving the #BrilaVan tea timer\n\n", display.Text);
			Assert.StartsWith("Show Indicator started\nHUD: Loading...\n", shown);
			Assert.EndsWith("HUD hidden\n", shown);
		}

		[Fact]
		public async Task TimelineOnlyHidesTheHudWhenTheSearchFails()
		{
			await server.StopAsync();
			var display = new UITextView();
			var shown = Run("", () => TwitterHelper.PublicTimeline(display, Vc.View));
			// A failed search leaves the text view unchanged, so its Text stays null.
			Assert.Null(display.Text);
			Assert.EndsWith("Hide Indicator started\nnetwork activity indicator: off\nHUD hidden\n", shown);
		}
	}
}
