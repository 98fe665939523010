/*
 * Runs the Symbol.Win32 registry, event, error and platform wrappers and checks the Win32 return
 * codes they pass through: 0 for success, 2 for not found, 234 for more data and 258 for a wait
 * timeout.
 */
using System;
using System.Diagnostics;
using Symbol;
using Xunit;

namespace MagStripeTests
{
	/// <summary>
	/// Registry, events, last error and platform through Symbol.Win32 on the CoreDLL stand-in.
	/// </summary>
	public class Win32Tests
	{
		static readonly IntPtr HKLM = new IntPtr((int)Win32.RegKeyHandles.HKEY_LOCAL_MACHINE);

		/// <summary>
		/// Creates or opens the key below HKLM and returns its open handle to the caller.
		/// </summary>
		static IntPtr CreateKey(string path)
		{
			IntPtr hKey;
			int disposition = 0;
			Assert.Equal(0, Win32.W32RegCreateKey(HKLM, path, 0, null, 0, 0, null, out hKey, ref disposition));
			return hKey;
		}

		[Fact]
		public void RegistryKeepsValuesAndEnumeratesKeys()
		{
			IntPtr hKey = CreateKey("SOFTWARE\\Test");
			Assert.Equal(0, Win32.W32RegSetString(hKey, "Name", "Reader"));
			Assert.Equal(0, Win32.W32RegSetDWORD(hKey, "Count", 42));
			// Writes the same kind of value as W32RegSetString, but through the general setter
			// with an explicit type and buffer size.
			Assert.Equal(0, Win32.W32RegSetKey(hKey, "Kind", 0, (int)Win32.RegTypes.REG_SZ, "Stripe", 260));
			Assert.Equal(0, Win32.W32RegCloseKey(hKey));

			IntPtr hOpen;
			Assert.Equal(0, Win32.W32RegOpenKey(HKLM, "SOFTWARE\\Test", 0, 0, out hOpen));
			string s = null;
			int n;
			Assert.Equal(0, Win32.W32RegQueryString(hOpen, "Name", ref s));
			// Value names match without regard to case: "count" finds "Count".
			Assert.Equal(0, Win32.W32RegQueryDword(hOpen, "count", out n));
			Assert.Equal("Reader", s);
			Assert.Equal(0, Win32.W32RegQueryString(hOpen, "Kind", ref s));
			Assert.Equal("Stripe", s);
			Assert.Equal(42, n);
			Assert.Equal(0, Win32.W32RegSetString(hOpen, "Long", new string('x', 200)));
			// A 200-character value does not fit the query's buffer, so it returns 234 instead of
			// 0.
			Assert.Equal(234, Win32.W32RegQueryString(hOpen, "Long", ref s));
			Assert.Equal(2, Win32.W32RegQueryDword(hOpen, "Missing", out n));

			IntPtr hSoftware;
			Assert.Equal(0, Win32.W32RegOpenKey(HKLM, "SOFTWARE", 0, 0, out hSoftware));
			string sub;
			bool found = false;
			// Enumeration stops at the first non-zero return, once the index passes the last
			// subkey.
			for (int i = 0; Win32.W32EnumerateKey(hSoftware, i, out sub) == 0; i++)
				found |= sub == "Test";
			Assert.True(found);
			Assert.Equal(2, Win32.W32RegOpenKey(HKLM, "SOFTWARE\\NoSuchKey", 0, 0, out hOpen));
		}

		[Fact]
		public void GetSimulationFlagReadsItsValue()
		{
			IntPtr hKey = CreateKey("SOFTWARE\\SimulationTest");
			string[] values = { "Always", "Never", "Auto", "Sometimes" };
			Win32.SimulationFlagType[] expected = { Win32.SimulationFlagType.Always, Win32.SimulationFlagType.Never,
				Win32.SimulationFlagType.Auto, Win32.SimulationFlagType.error };
			for (int i = 0; i < values.Length; i++)
			{
				Win32.W32RegSetString(hKey, "Simulation", values[i]);
				// The path starts with a backslash, unlike those given to CreateKey; "Sometimes"
				// is not a known value and, like a missing key, gives error.
				Assert.Equal(expected[i], Win32.GetSimulationFlag("\\SOFTWARE\\SimulationTest"));
			}
			Assert.Equal(Win32.SimulationFlagType.error, Win32.GetSimulationFlag("\\SOFTWARE\\NoSimulationKey"));
		}

		[Fact]
		public void EventsSetResetAndWait()
		{
			using (Win32.W32Event manual = new Win32.W32Event(true, false))
			using (Win32.W32Event auto = new Win32.W32Event(false, false))
			{
				Assert.True(manual.SetEvent());
				Assert.Equal(0, Win32.W32WaitForSingleObject(manual, 0));
				// A manual-reset event stays signaled across waits until ResetEvent clears it.
				Assert.Equal(0, Win32.W32WaitForSingleObject(manual, 0));
				Assert.True(manual.ResetEvent());
				Assert.Equal(258, Win32.W32WaitForSingleObject(manual, 50));

				auto.SetEvent();
				Assert.Equal(0, Win32.W32WaitForSingleObject(auto, 0));
				// An auto-reset event is cleared by the wait that sees it, so the second wait
				// times out.
				Assert.Equal(258, Win32.W32WaitForSingleObject(auto, 0));

				auto.SetEvent();
				// Only the auto event is signaled, so the wait returns its index 1, and the next
				// wait finds both clear.
				Assert.Equal(1, Win32.W32WaitForMultipleObjects(new Win32.W32Event[] { manual, auto }, false, 1000));
				Assert.Equal(258, Win32.W32WaitForMultipleObjects(new Win32.W32Event[] { manual, auto }, false, 0));
			}
		}

		[Fact]
		public void NamedEventsAreOneEvent()
		{
			using (Win32.W32Event a = new Win32.W32Event(true, false, "MagStripeTestEvent"))
			using (Win32.W32Event b = new Win32.W32Event(true, false, "MagStripeTestEvent"))
			{
				a.SetEvent();
				// Both handles name one event, so setting through one is seen through the other.
				Assert.Equal(0, Win32.W32WaitForSingleObject(b, 0));
			}
		}

		[Fact]
		public void SetEventOnDisposedEventFailsWithInvalidHandle()
		{
			Win32.W32Event e = new Win32.W32Event(false, false);
			e.Dispose();
			Assert.False(e.SetEvent());
			// Error 6 is the invalid-handle code, returned both as a number and as its text.
			Assert.Equal(6, Win32.W32GetLastErrorCode());
			Assert.Equal("6", Win32.W32GetLastError());
		}

		[Fact]
		public void PlatformTypeIsTheHostSystemName()
		{
			ProcessStartInfo psi = new ProcessStartInfo("uname", "-s");
			psi.RedirectStandardOutput = true;
			psi.UseShellExecute = false;
			using (Process p = Process.Start(psi))
			{
				// Compared with the output of uname -s, so this test needs a host with that
				// command.
				Assert.Equal(p.StandardOutput.ReadToEnd().Trim(), Win32.PlatformType);
			}
		}
	}
}
