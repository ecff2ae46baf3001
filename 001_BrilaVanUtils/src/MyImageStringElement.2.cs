using MonoTouch;
using MonoTouch.Dialog;
using Foundation;
using UIKit;

namespace BrilaVan.Utils
{
	public class MyImageStringElement : StringElement
	{
		/// <summary>
		/// Write-only: callers can set the accessory marker but cannot read it back.
		/// </summary>
		public UITableViewCellAccessory Accessory { set { } }
	}
}
