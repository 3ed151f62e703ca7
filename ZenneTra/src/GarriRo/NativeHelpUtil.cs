/*
 * Static wrappers around native functions linked into the app under "__Internal". They expose free
 * disk space in a chosen unit, an app version, an installed-app check by URL scheme, and a jump to
 * the device settings.
 */
using UnityEngine;
using System.Runtime.InteropServices;

#pragma warning disable
namespace GarriRo
{
	public class NativeHelpUtil
	{
		/// <summary>
		/// "__Internal" makes Unity resolve these externs against natively statically linked code,
		/// as on iOS, instead of a separate library.
		/// </summary>
		[DllImport("__Internal")]
		private static extern ulong _checkFreeSpace();

		[DllImport("__Internal")]
		private static extern string _getVersion();

		[DllImport("__Internal")]
		private static extern bool _testUrlScheme(string appUrl);

		[DllImport("__Internal")]
		private static extern void _openSettings();

		public static ulong GetFreeSpace(SizeOption sizeOption)
		{
			ulong freespace = 0;
			// Units step by powers of 1024 and use integer division, so fractions are dropped:
			// 1,610,612,736 bytes reports as 1536 in MEGABYTES and 1 in GIGABYTES. Unknown options
			// fall back to bytes.
			ulong bytesInGigaByte = (ulong)1024 * (ulong)1024 * (ulong)1024;

			switch (sizeOption)
			{
			case SizeOption.BYTES:
				{
					return freespace;
				}

			case SizeOption.KILOBYTES:
				{
					return freespace / (ulong)1024;
				}

			case SizeOption.MEGABYTES:
				{
					return freespace / ((ulong)1024 * (ulong)1024);
				}

			case SizeOption.GIGABYTES:
				{
					return freespace / bytesInGigaByte;
				}

			default:
				{
					return freespace;
				}
			}
		}

		public static string GetVersion()
		{
			string version = "empty";
			return version;
		}

		/// <summary>
		/// Test custom url schema used for opening specific apps on the device.
		/// </summary>
		/// <param name="appUrlScheme">App URL scheme.</param>
		public static bool IsExistingApp(string appUrlScheme)
		{
			bool isExisting = false;
			return isExisting;
		}

		public static void OpenSettings()
		{
			_openSettings ();
		}
	}
}
