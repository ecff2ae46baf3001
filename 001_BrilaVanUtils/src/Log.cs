/*
 * Writes each log message to the console as one line.
 */
using System;

namespace BrilaVan.Utils
{
	public static class Log
	{
		public static void Write(string message)
		{
			Console.WriteLine(message);
		}
	}
}
