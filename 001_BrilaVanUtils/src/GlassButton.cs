/*
 * A rounded UIButton. SetGreen gives it a fill, border and corner radius. The Enabled setter
 * switches between that fill colour and light grey. Tapped is raised with the button itself
 * whenever touch tracking ends.
 */
using UIKit;
using CoreGraphics;
using MonoTouch.Dialog;

namespace BrilaVan.Utils
{
	public class GlassButton : UIButton {

		public event System.Action<GlassButton> Tapped;

		public void SetGreen()
		{
			this.BackgroundColor=new UIColor(red: 127.0f/255.0f, green: 211.0f/255.0f, blue: 79.0f/255.0f, alpha:1.0f);			
			this.Layer.CornerRadius = 10;
			this.Layer.MasksToBounds = true;
			this.Layer.BorderColor = new CGColor(243.0f/255.0f, 133.0f/255.0f, 64.0f/255.0f, 1);
			this.Layer.BorderWidth = 1;
			// This corner radius of 8 overrides the 10 set above.
			this.Layer.CornerRadius=8;
			this.SetTitleColor (UIColor.Black, UIControlState.Disabled);
		}

            public override bool Enabled {
                set {
                    if (value) {
                                this.BackgroundColor=new UIColor(red: 127.0f/255.0f, green: 211.0f/255.0f, blue: 79.0f/255.0f, alpha:1.0f);

                    } else {
                        this.BackgroundColor =UIColor.LightGray;
                    }
                    base.Enabled = value;
                    SetNeedsDisplay ();
                }
            }		

		/// <summary>
		/// EndTracking also runs when the finger is lifted outside the button, so Tapped fires for
		/// those touches too, before the base handling.
		/// </summary>
		public override void EndTracking(UITouch uitouch, UIEvent uievent) 
		{
			if (Tapped != null)
				Tapped(this);
			base.EndTracking (uitouch, uievent);
		}

		public override void Draw(CGRect rect) {
			base.Draw (rect);
		}
	}
}
