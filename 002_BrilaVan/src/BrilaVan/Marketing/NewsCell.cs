/*
 * Draws one row of the apps list in bold 18-point text, with a single font shared by every cell.
 * On layout, a cell inside a GroupedTableWithBackgroundView widens its content view to that
 * table's CellContentWidth and gives it the cell's own background colour.
 */
using CoreGraphics;
using Foundation;
using UIKit;
using BrilaVan.Utils;

namespace BrilaVan.Marketing
{
	public class NewsCell : UITableViewCell
	{
		static UIFont font = UIFont.BoldSystemFontOfSize(18);
		
		public NewsCell(NSString reuseIdentifier) : base(UITableViewCellStyle.Default, reuseIdentifier)
		{
			TextLabel.Font = font;
		}
		
		public void UpdateCell(string caption, UIImage image)
		{
			TextLabel.Text = caption;
			ImageView.Image = image;
			
			SetNeedsLayout();
		}
		
		public override void LayoutSubviews()
		{
			base.LayoutSubviews();
			// The cell's superview's superview is checked because the table may not be the cell's
			// direct parent; any other view skips the resize.
			var tableView = Superview == null ? null : Superview.Superview as GroupedTableWithBackgroundView;
			
			if (tableView != null)
			{
				var width = tableView.CellContentWidth;
				var contentFrame = ContentView.Frame;
				ContentView.Frame = new CGRect(contentFrame.X, contentFrame.Y, width, contentFrame.Height);
				ContentView.BackgroundColor = BackgroundColor;
			}
		}
	}
}
