/*
 * Measures the machine's physical memory in megabytes. On Windows NT it calls kernel32
 * GlobalMemoryStatusEx; on other platforms it reads the MemTotal line of /proc/meminfo. A failed
 * Windows call, or a missing MemTotal line, gives 0.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace NetworkLayer.Utilitaires
{
	/// <summary>Ressources de la machine.</summary>
	public class SystemInformations
	{
		/// <summary>Mémoire physique en Mo.</summary>
		public int PhysicalMemory;

		public static SystemInformations Collect()
		{
			// Converts bytes to megabytes by integer division, so 17179869184 bytes gives 16384.
			return new SystemInformations { PhysicalMemory = (int)(TotalMemoryBytes() / (1024 * 1024)) };
		}

		[StructLayout(LayoutKind.Sequential)]
		private class MEMORYSTATUSEX
		{
			/// <summary>
			/// GlobalMemoryStatusEx needs dwLength set to the structure size before the call.
			/// </summary>
			public uint dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
			public uint dwMemoryLoad;
			public ulong ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile, ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);

		private static long TotalMemoryBytes()
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				var st = new MEMORYSTATUSEX();
				// ullTotalPhys is read only when the call reports success.
				return GlobalMemoryStatusEx(st) ? (long)st.ullTotalPhys : 0;
			}
			// Linux : «MemTotal:  16318464 kB»
			foreach (string line in File.ReadAllLines("/proc/meminfo"))
				if (line.StartsWith("MemTotal:"))
					return long.Parse(line.Substring(9).Trim().Split(' ')[0]) * 1024;
			// Reached only when /proc/meminfo has no MemTotal line. When the line is found, its kB
			// figure is multiplied by 1024, so 16318464 kB gives 16710107136 bytes.
			return 0;
		}
	}
}
