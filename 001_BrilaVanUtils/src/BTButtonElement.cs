using System;
using MonoTouch.Dialog;

namespace BrilaVan.Utils
{
	
	public partial class BTButtonElement : Element, IElementSizing 
	{

		public event Action Tapped; 

		protected override void Dispose (bool disposing)
		{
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
