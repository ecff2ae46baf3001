/*
 * Makes one list row that shows an app name and opens its link in the system's URL handler when
 * tapped. Rows reuse NewsCell instances through a shared identifier and never show an image.
 */
using UIKit;
using Foundation;
using CoreGraphics;
using MonoTouch.Dialog;


namespace BrilaVan.Marketing
{
	public class NewsElement : Element
	{        
		static NSString kMyIdentifier = new NSString("MyNewsElement");
		
		private string URL;
		
		public NewsElement(string caption, string url) : base(caption)
		{
			URL = url;
		}
					
		public override UITableViewCell GetCell (UITableView tv)
		{
			// A fresh NewsCell is created only when no cell is waiting for reuse.
			var cell = tv.DequeueReusableCell(kMyIdentifier) as NewsCell ?? new NewsCell(kMyIdentifier);
			cell.UpdateCell(Caption, null);
			return cell;
		}
		
		public override void Selected (DialogViewController dvc, UITableView tableView, NSIndexPath path)
		{
			OpenDetails(URL);
			
			// The row is deselected with animation after the link is handed off.
			dvc.TableView.DeselectRow(path, true);
		}
		
		private void OpenDetails(string url)
		{
			NSUrl targetUrl = new NSUrl(url);
			UIApplication.SharedApplication.OpenUrl(targetUrl);
		}
	}
}
