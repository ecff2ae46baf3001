using System;
using UIKit;

namespace BrilaVan.Utils
{
	/// <summary>
	/// Runs an action only on the iOS versions that have what it uses.
	/// </summary>
	public class IOSVersionCheck
	{
		readonly Action action;

		IOSVersionCheck(Action action)
		{
			this.action = action;
		}

		public static IOSVersionCheck Perform(Action action)
		{
			return new IOSVersionCheck(action);
		}

		public void IfVersionHigherThanEqualTo4_2()
		{
			if (new Version(UIDevice.CurrentDevice.SystemVersion) >= new Version(4, 2))
				action();
		}
	}
}
