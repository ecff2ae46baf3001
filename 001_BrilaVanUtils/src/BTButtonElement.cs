/*
 * Shows one GlassButton, made green by SetGreen, as a MonoTouch.Dialog table row of fixed height,
 * and passes the button's Tapped event on to the element's own Tapped event. GetCell creates a new
 * cell on every call and adds to it the single button built in the constructor, sized to the
 * table's width.
 */
using System;
using CoreGraphics;
using Foundation;
using MonoTouch.Dialog;
using UIKit;

namespace BrilaVan.Utils
{
	
	public partial class BTButtonElement : Element, IElementSizing 
	{
		const int RowHeight = 44;

		static NSString kKey = new NSString("BTButtonElement");

		GlassButton mGlassbutton;

		public event Action Tapped; 

		public BTButtonElement (string caption) : base (caption)
		{
			mGlassbutton = new GlassButton ();
			mGlassbutton.SetGreen ();
			mGlassbutton.SetTitle (caption, UIControlState.Normal);
			mGlassbutton.Tapped += OnButtonTapped;
		}

		public override UITableViewCell GetCell (UITableView tv)
		{
			var cell = new UITableViewCell (UITableViewCellStyle.Default, kKey);
			mGlassbutton.Frame = new CGRect (0, 0, tv.Frame.Width, RowHeight);
			cell.ContentView.AddSubview (mGlassbutton);
			return cell;
		}

		public nfloat GetHeight (UITableView tableView, NSIndexPath indexPath)
		{
			return RowHeight;
		}

		protected override void Dispose (bool disposing)
		{
			// Clearing Tapped drops every subscriber, so the element holds no handlers after it is
			// disposed.
			Tapped = null;
			base.Dispose (disposing);
		}

		void OnButtonTapped (GlassButton obj)
		{
			if (Tapped != null)
				Tapped ();
		}
	}
}
