using System;
using MonoTouch;
using CoreGraphics;
using MonoTouch.Dialog;
using UIKit;
using AudioToolbox;

namespace BrilaVan.Utils
{
	public partial class BTButtonElement : Element, IElementSizing
	{   

		public event Action Tapped
		{
			add { mGlassbutton.Tapped += x; }
			remove { mGlassbutton.Tapped -= x; }
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Its signature matches GlassButton.Tapped, an Action&lt;GlassButton&gt;, so it can be
		/// added to and removed from that event.
		/// </summary>
		private void x(GlassButton obj)
		{
		}
	}
}
