/*
 * Shows a grouped list of apps in a MonoTouch.Dialog screen that can carry a background colour, a
 * bottom inset and a centred loading overlay. The colour and inset are copied into fields by the
 * setters and read only when the view and table are built, so both must be set before the view
 * loads. LoadData refreshes the table and always removes the overlay, and the same call runs on
 * pull-to-refresh.
 */
using System;
using BrilaVan.Utils;
using BrilaVan.Utils.Analytics;

using UIKit;
using MonoTouch.Dialog;
using Foundation;
using CoreGraphics;

namespace BrilaVan.Marketing
{
	public class MoreAppsViewController : DialogViewController
	{
		private bool showSpinner;
		private int insetHeight;
		private UIColor viewBackgroundColor;
		private UIView progressView;
		
		public MoreAppsViewController(RootElement root) : base(UITableViewStyle.Grouped, root, true)
		{
		}
		
		public UIColor BackgroundColor{
			set{
				viewBackgroundColor = value;
			}
		}
		
		public int InsetHeight{
			set{
				insetHeight = value;
			}
		}
		
		/// <summary>
		/// The table is built here when the view loads, so InsetHeight set after that point has no
		/// effect; the inset pads only the bottom edge.
		/// </summary>
		public override UITableView MakeTableView (CGRect bounds, UITableViewStyle style)
		{
			return new GroupedTableWithBackgroundView (bounds) { ContentInset = new UIEdgeInsets (0, 0, insetHeight, 0) };
		}
		
		public override void ViewDidLoad ()
		{
			if (showSpinner)
				StartProgressIndicator();
			
			if (viewBackgroundColor != null)
			{
				View.BackgroundColor = viewBackgroundColor;
				// The cast holds because MakeTableView always builds a
				// GroupedTableWithBackgroundView.
				var rootView = (GroupedTableWithBackgroundView)TableView;
				rootView.ViewBackgroundColor = viewBackgroundColor;
			}
			
			// The refresh handler reloads and then calls ReloadComplete to end the refresh; its
			// registration is passed through IOSVersionCheck.Perform.
			IOSVersionCheck.Perform (delegate { RefreshRequested+=(sender, args)=> { LoadData(); ReloadComplete(); }; } ).IfVersionHigherThanEqualTo4_2 ();
		}
		
		public void LoadData()
		{
			// Reloads only when the first section exists and has at least one element; the overlay
			// is removed either way.
			if (Root != null && Root.Count > 0 && Root[0].Elements != null && Root[0].Elements.Count > 0)
				ReloadData();
			
			StopProgressIndicator();
		}
		
		private void OpenDetails(string url)
		{
			var targetUrl = new NSUrl(url);
			UIApplication.SharedApplication.OpenUrl(targetUrl);
		}
		
		private void StartProgressIndicator()
		{
			Action action = ()=>{
				/* create and configure the "waiting" view */
				UIView waitingView = new UIView(new CGRect(10, 130, 300, 80));
				waitingView.BackgroundColor = new UIColor(0f, 0f, 0f, 0.5f);
				waitingView.Layer.CornerRadius = 15;
			
				/* create the activity spinner and center it in the waiting view */
				UIActivityIndicatorView activitySpinner = new UIActivityIndicatorView();
				// Centres the 40x40 spinner in the 300x80 box: x = (300-40)/2 = 130, y = (80-40)/2
				// = 20.
				activitySpinner.Frame = new CGRect((300-40)/2, (80-40)/2, 40, 40);			
				activitySpinner.ActivityIndicatorViewStyle = UIActivityIndicatorViewStyle.White;		
				waitingView.AddSubview(activitySpinner);
				View.AddSubview(waitingView);				
				activitySpinner.StartAnimating();
				// Kept so StopProgressIndicator can find and remove the overlay later.
				progressView = waitingView;
			};
			
			BeginInvokeOnMainThread(action);
		}
		
		private void StopProgressIndicator()
		{
			// Queued on the main thread like the start action, so a stop queued after a start runs
			// after it; the null check covers a stop when no overlay is showing.
			Action action = ()=>{
				if (progressView == null)
					return;
				
				progressView.RemoveFromSuperview();
				progressView = null;
			};
			
			BeginInvokeOnMainThread(action);

		}
	}
}
