using System;
using System.IO;
using System.Linq;
using Symbol;
using Xunit;

namespace MagStripeTests
{
	/// <summary>
	/// The tests that build a Reader share one device list, worked out once per process.
	/// </summary>
	[CollectionDefinition("Reader")]
	public class ReaderCollection : ICollectionFixture<StandIn>
	{
	}

	/// <summary>
	/// Before any test of the collection builds a Reader: gives the stand-in reader a swipe file and
	/// sets the registry's Simulation value to "Always".
	/// </summary>
	public class StandIn
	{
		public StandIn()
		{
			Swipes();
			IntPtr hKey;
			int disposition = 0;
			Win32.W32RegCreateKey(new IntPtr((int)Win32.RegKeyHandles.HKEY_LOCAL_MACHINE), "SOFTWARE\\Symbol\\MagStripe\\Settings",
				0, null, 0, 0, null, out hKey, ref disposition);
			Win32.W32RegSetString(hKey, "Simulation", "Always");
			Win32.W32RegCloseKey(hKey);
		}

		/// <summary>
		/// Points the stand-in reader, from its next open, at a new swipe file holding these lines.
		/// </summary>
		public static void Swipes(params string[] lines)
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, string.Concat(lines.Select(l => l + "\n")));
			Environment.SetEnvironmentVariable("MSRAPI32_SWIPE_FILE", path);
		}
	}
}
