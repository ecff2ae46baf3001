/*
 * Declares a class whose only member is an empty default constructor.
 */
using Foundation;
using UIKit;


namespace BrilaVan.Utils
{
	public class KeyChain
	{
		public KeyChain()
		{
		}

	}
}
