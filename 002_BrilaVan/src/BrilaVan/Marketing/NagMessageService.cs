/*
 * Talks to a hosted REST service on thread-pool threads: one call fetches an optional nag message,
 * the other fetches the list of apps for a More Apps screen. Both build a URL from escaped path
 * segments, download it with WebClient and decode the JSON with DataContractJsonSerializer into
 * the contract types. Results reach the UI only through main-thread dispatch, as an alert or as a
 * pushed MoreAppsViewController filled with NewsElement rows. The static fields are shared by
 * every call, so each call replaces the stored main-thread object, background colour and current
 * alert.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;

using UIKit;
using Foundation;
using MonoTouch.Dialog;
using NagMessageContract;

namespace BrilaVan.Marketing
{
	public class NagMessageService
	{
		private const string sHostedServiceUrl = "http://system.example/MyApnServiceREST/NagMessageService.svc";
		private const string LAST_CHECKED_DATE = "Last Checked Nag Message Date";
		
		private static UIAlertView alert;
		private static NSObject _mainThreadObject;
		private static UIColor ViewBackgroundColor = null;
		
		public NagMessageService()
		{
		}
		
		public static void ShowNagMessageIfAvailable(string applicationId, NSObject mainThreadObject)
		{
			_mainThreadObject = mainThreadObject;
			
			// The stored value is written in round-trip "o" format, which RoundtripKind parses
			// back; a missing or unparsable value falls back to the current UTC time.
			var lastChecked = NSUserDefaults.StandardUserDefaults.StringForKey(LAST_CHECKED_DATE);
			DateTime date;
			if (!DateTime.TryParse(lastChecked, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
				date = DateTime.UtcNow;
			
			ThreadPool.QueueUserWorkItem(state =>
			{
				try
				{
					// The service receives only the day, formatted as yyyy-MM-dd in the invariant
					// culture, and an empty id when applicationId is null.
					var url = string.Format("{0}/GetNagMessage/{1}/{2}",
						sHostedServiceUrl,
						Uri.EscapeDataString(applicationId ?? string.Empty),
						Uri.EscapeDataString(date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
					
					GetNagMessageResponse response;
					using (var client = new WebClient())
					using (var stream = new MemoryStream(client.DownloadData(url)))
					{
						var serializer = new DataContractJsonSerializer(typeof(GetNagMessageResponse));
						response = serializer.ReadObject(stream) as GetNagMessageResponse;
					}
					
					// Reached only after the download and decode succeed, so a failure leaves the
					// last-checked date as it was; any exception ends the check without showing
					// anything.
					NSUserDefaults.StandardUserDefaults.SetString(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture), LAST_CHECKED_DATE);
					NSUserDefaults.StandardUserDefaults.Synchronize();
					
					if (response != null && !string.IsNullOrEmpty(response.Message))
						DisplayNagMessage(response.Url, response.Message);
				}
				catch (Exception)
				{
				}
			});
		}
		
		public static void ShowMoreApps(string applicationId, bool showNotPublishedApps, UINavigationController navigationController, bool addFooterPadding, int insetHeight)
		{
			// Passes null for both colours, so the background and the navigation bar tint stay
			// unchanged.
			ShowMoreApps(applicationId, showNotPublishedApps, navigationController, addFooterPadding, null, null, insetHeight);
		}
		
		public static void ShowMoreApps(string applicationId, bool showNotPublishedApps, UINavigationController navigationController, bool addFooterPadding, UIColor viewBackgroundColor, UIColor navigationBarTintColor, int insetHeight)
		{
			// Kept in a static field that the main-thread callback reads when it builds the
			// screen.
			ViewBackgroundColor = viewBackgroundColor;
			
			var url = string.Format("{0}/GetMoreApps/{1}/{2}",
				sHostedServiceUrl,
				Uri.EscapeDataString(applicationId ?? string.Empty),
				showNotPublishedApps ? "true" : "false");
			
			ThreadPool.QueueUserWorkItem(state =>
			{
				AppInfo[] result;
				try
				{
					using (var client = new WebClient())
					using (var stream = new MemoryStream(client.DownloadData(url)))
					{
						var serializer = new DataContractJsonSerializer(typeof(AppInfo[]));
						result = serializer.ReadObject(stream) as AppInfo[];
					}
				}
				catch (Exception)
				{
					FailedToLoadData();
					return;
				}
				
				// The as-cast yields null when the JSON is not an AppInfo array, which is treated
				// the same as a download failure.
				if (result == null)
				{
					FailedToLoadData();
					return;
				}
				
				navigationController.BeginInvokeOnMainThread(() =>
				{
					var section = new Section();
					// Null entries are skipped, and only each app's Name and Url reach the list.
					foreach (var app in result)
					{
						if (app != null)
							section.Add(new NewsElement(app.Name, app.Url));
					}
					
					var controller = new MoreAppsViewController(new RootElement("More Apps") { section });
					if (ViewBackgroundColor != null)
						controller.BackgroundColor = ViewBackgroundColor;
					// Without footer padding the inset stays 0.
					if (addFooterPadding)
						controller.InsetHeight = insetHeight;
					if (navigationBarTintColor != null)
						navigationController.NavigationBar.TintColor = navigationBarTintColor;
					
					navigationController.PushViewController(controller, true);
					// Runs after the push; an empty result still opens the screen, and LoadData
					// then skips the reload and only clears the overlay.
					controller.LoadData();
				});
			});
		}
		
		private static void FailedToLoadData()
		{
			UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
			{
				alert = new UIAlertView(string.Empty, "Unable to load the list of apps.", null, "OK");
				alert.Show();
			});
		}
		
		private static void DisplayNagMessage(string link, string message)
		{
			Action action = () =>
			{
				if (string.IsNullOrEmpty(link))
				{
					alert = new UIAlertView(string.Empty, message, null, "OK");
				}
				else
				{
					alert = new UIAlertView(string.Empty, message, null, "Cancel", "Open");
					alert.Clicked += (sender, args) =>
					{
						// The alert has only Cancel and Open, so any button that is not Cancel
						// opens the link.
						if (args.ButtonIndex != alert.CancelButtonIndex)
							UIApplication.SharedApplication.OpenUrl(new NSUrl(link));
					};
				}
				alert.Show();
			};
			
			// Uses the object passed to ShowNagMessageIfAvailable when there is one, otherwise the
			// shared application.
			if (_mainThreadObject != null)
				_mainThreadObject.BeginInvokeOnMainThread(action);
			else
				UIApplication.SharedApplication.BeginInvokeOnMainThread(action);
		}
	}
}
