/*
 * Reports whether the operating system is 64-bit, read straight from Environment.
 */
using System;

namespace NetworkLayer.Utilitaires
{
	public static class OsVersionHelper
	{
		public static bool Is64BitOperatingSystem()
		{
			return Environment.Is64BitOperatingSystem;
		}
	}
}
