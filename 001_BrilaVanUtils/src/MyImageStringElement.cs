/*
 * A StringElement with a write-only Accessory that changes only the currently active cell. With no
 * active cell, the value is dropped rather than stored.
 */
using MonoTouch.Dialog;
using UIKit;

namespace BrilaVan.Utils
{
	public class MyImageStringElement : StringElement
	    {
	    public MyImageStringElement (string caption) : base (caption)
	    {
	    }

	    public UITableViewCellAccessory Accessory {
	       set 
	            {
	                        if (GetActiveCell() == null)
	                            return;
	                        GetActiveCell().Accessory = value;
	                    }
	            }
	    }
}
