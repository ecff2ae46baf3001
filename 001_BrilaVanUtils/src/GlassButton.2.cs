using System;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;
using MonoTouch.Dialog;

namespace BrilaVan.Utils
{
	public class GlassButton : UIButton
	{
		public override bool Enabled {
			set
			{
				// Redraw after the change so Draw can reflect the enabled or disabled state.
				base.Enabled = value;
				SetNeedsDisplay ();
			}
		}

		/// <summary>
		/// Handlers receive the button that raised it.
		/// </summary>
		public event Action<GlassButton> Tapped;

		public void SetGreen()
		{
		}

		public override void EndTracking (UITouch uitouch, UIEvent uievent)
		{
		}

		public override void Draw (CGRect rect)
		{
		}
	}
}
