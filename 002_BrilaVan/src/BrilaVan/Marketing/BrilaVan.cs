/*
 * Declares three MonoTouch.Dialog pieces: MoreAppsViewController as a DialogViewController,
 * NewsCell as a UITableViewCell, and NewsElement as an Element that passes its caption to the base
 * constructor.
 */
using BrilaVan.Utils;
using MonoTouch.Dialog;
using Foundation;
using UIKit;
using System.Runtime.Serialization.Json;

namespace BrilaVan.Marketing
{
	public class MoreAppsViewController : DialogViewController
	{
		/// <summary>
		/// Write-only property: callers can assign a color but cannot read it back.
		/// </summary>
		public UIColor BackgroundColor {
			set  {

		}
	}

		/// <summary>
		/// Also write-only, with no getter.
		/// </summary>
		public int InsetHeight { set {

		} }

		public override void ViewDidLoad() {

		}

		public void LoadData() {

		}

		void OpenDetails(string url) {

			
		}



		void StartProgressIndicator() {


		}

		void StopProgressIndicator() {


		}

		void Counter()
		{

		}


	}

	public class NewsCell : UITableViewCell {
		static NewsCell() {

		}

		public void UpdateCell(string caption, UIImage image) {

		}

		public override void LayoutSubviews() {

		}
	}


	public class NewsElement : Element
	{
		static NewsElement()
		{

		}

		/// <summary>
		/// The caption is passed unchanged to Element's constructor.
		/// </summary>
		public NewsElement(string caption) : base(caption)
		{
		}

		/// <summary>
		/// Overrides the MonoTouch.Dialog hook for a tapped row, which receives the owning
		/// controller, table and index path.
		/// </summary>
		public override void Selected(DialogViewController dvc, UITableView tableView, NSIndexPath path) {

		}

		void OpenDetails(string url) {
		}
	}

}
