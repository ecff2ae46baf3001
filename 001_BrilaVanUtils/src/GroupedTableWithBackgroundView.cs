using CoreGraphics;
using UIKit;

namespace BrilaVan.Utils
{
	/// <summary>
	/// A grouped table with a plain background colour.
	/// </summary>
	public class GroupedTableWithBackgroundView : UITableView
	{
		/// <summary>
		/// The space on each side of a group's cells.
		/// </summary>
		const int GroupMargin = 10;

		public GroupedTableWithBackgroundView(CGRect bounds) : base(bounds, UITableViewStyle.Grouped)
		{
		}

		public UIColor ViewBackgroundColor
		{
			set { BackgroundColor = value; }
		}

		/// <summary>
		/// The width that a grouped cell's content takes.
		/// </summary>
		public nfloat CellContentWidth
		{
			get { return Frame.Width - 2 * GroupMargin; }
		}
	}
}
