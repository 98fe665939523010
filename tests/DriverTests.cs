/*
 * Tests Symbol.MagStripe.Reader against the MSR3000 device on COM1, which returns whatever
 * StandIn.Swipes queued. Each test calls Open once, which queues its swipes and keeps an enabled
 * reader in m_reader for Dispose to disable and free; xUnit makes a new instance per test, so
 * Dispose runs after each. Read issues one read and waits for its notification, so the swipes are
 * consumed one per call, in order.
 */
using System;
using System.Linq;
using Symbol;
using Symbol.Exceptions;
using Symbol.MagStripe;
using Xunit;

namespace MagStripeTests
{
	/// <summary>
	/// Symbol.MagStripe.Reader on the stand-in reader: devices, read results, version, PIN block and
	/// card parsing.
	/// </summary>
	[Collection("Reader")]
	public class DriverTests : IDisposable
	{
		Reader m_reader;

		Reader Open(params string[] swipes)
		{
			StandIn.Swipes(swipes);
			m_reader = new Reader();
			m_reader.Actions.Enable();
			return m_reader;
		}

		public void Dispose()
		{
			m_reader.Actions.Disable();
			m_reader.Dispose();
		}

		CreditCardReaderData Read(CreditCardReaderData data)
		{
			Symbol.MagStripe.ReaderData got = null;
			// The handler takes the completed item off the queue; it is removed after use so
			// handlers from earlier calls do not pile up on the reader.
			EventHandler h = (s, e) => got = m_reader.GetNextReaderData();
			m_reader.ReadNotify += h;
			m_reader.Actions.Read(data);
			Assert.True(Pump.Until(() => got != null));
			m_reader.ReadNotify -= h;
			// The same object is returned because the reader fills the caller's data in place.
			return data;
		}

		[Fact]
		public void DevicesAreTheReaderThenTheSimulation()
		{
			Open();
			Assert.Equal(new[] { "MSR3000:COM1", "Simulate:COMx" }, Device.AvailableDevices.Select(d => d.DeviceName + ":" + d.PortName));
			Assert.False(m_reader.Info.IsSimulating);
		}

		[Fact]
		public void DriverCodesBecomeResults()
		{
			// Each swipe answers one Read below, in order: the four entries starting with "!" give
			// the failure results asserted next to them, and the last is a normal card.
			Open("!20000021", "!20000009", "!20000010", "!20000019", "%BCARD^NAME^3001?");
			CreditCardReaderData data = new CreditCardReaderData();
			Assert.Equal(Results.MSR3000_ERR_DEVICEREMOVED, Read(data).Result);
			Assert.Equal(Results.MSR_ERR_TIMEOUT, Read(data).Result);
			Assert.Equal("Read Timeout", data.EventStatus);
			Assert.Equal(Results.MSR3000_ERR_NODATA, Read(data).Result);
			Assert.Equal("No Data", data.EventStatus);
			Assert.Equal(Results.CANCELED, Read(data).Result);
			Assert.True(m_reader.Info.IsEnabled);
			Assert.Equal(Results.SUCCESS, Read(data).Result);
			Assert.Equal("B" + "CARD^NAME^3001", data.Track1Data);
			Assert.Equal("MSR3000:COM1", data.Source);
			Assert.InRange(data.TimeStamp, DateTime.Now.AddSeconds(-10), DateTime.Now);

			// Flush drops the pending read at once and completes it later as canceled, which the
			// wait below observes.
			m_reader.Actions.Read(data);
			m_reader.Actions.Flush();
			Assert.Equal(0, m_reader.Info.PendingReads);
			Assert.True(Pump.Until(() => data.Result == Results.CANCELED));
			Assert.Equal("Read Canceled", data.EventStatus);
		}

		[Fact]
		public void ReservedCharactersReachTheDeviceAndSurviveRestore()
		{
			Open("%BC^N^3001?", "%BC^N^3001?", "%BC^N^3001?");
			CreditCardReaderData data = new CreditCardReaderData();
			Read(data);
			m_reader.Parameters.ReservedChar1.format = 5;
			Read(data);
			m_reader.Actions.Disable();
			// Disabling and enabling again reads the parameters back from the device, so the 5
			// shows the value reached it.
			m_reader.Actions.Enable();
			Assert.Equal(5, m_reader.Parameters.ReservedChar1.format);

			object saved = m_reader.Changes.Save();
			m_reader.Parameters.ReservedChar1.format = 7;
			// Restore writes the saved 5 back over the 7 before the next read.
			m_reader.Changes.Restore(saved);
			Read(data);
			m_reader.Actions.Disable();
			m_reader.Actions.Enable();
			Assert.Equal(5, m_reader.Parameters.ReservedChar1.format);
		}

		[Fact]
		public void VersionComesFromTheDriver()
		{
			Environment.SetEnvironmentVariable("MSRAPI32_FIRMWARE", "FW 2.5");
			Open();
			Assert.Equal("MSRAPI32 stand-in 1.0", m_reader.Version.DLLVersion);
			Assert.Equal("1.0", m_reader.Version.APIVersion);
			Assert.Equal("FW 2.5", m_reader.Version.FWVersion);
			Assert.Equal(typeof(Reader).Assembly.GetName().Version.ToString(3), m_reader.Version.Assembly);
		}

		[Fact]
		public void PinBlockFollowsACardReadOnPinFirmware()
		{
			Environment.SetEnvironmentVariable("MSRAPI32_FIRMWARE", "DCR 1.0");
			try
			{
				// The card swipe comes first; the second entry is taken as the PIN on the
				// following Read.
				Open("%B4111111111111111^DOE/JOHN^2512101?", "1234");
				CreditCardReaderData data = new CreditCardReaderData(true, 0, 2000);
				Assert.Equal(Results.SUCCESS, Read(data).Result);
				Assert.True(data.PINCapable);
				Assert.Equal(Results.SUCCESS, Read(data).Result);
				Assert.Equal(18, data.PINEncryptedData.Length);
				Assert.Equal(new byte[] { 0x04, 0x12, 0x25, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE }, data.PINEncryptedData.Skip(10));
				Assert.False(data.PINCapable);

				data.PANData = "4111111111111111";
				data.PINEntryTimeout = 100;
				// No swipes are left, so this read times out and clears the earlier PIN block.
				Assert.Equal(Results.MSR_ERR_TIMEOUT, Read(data).Result);
				Assert.Equal("Read Timeout", data.EventStatus);
				Assert.Null(data.PINEncryptedData);
				Assert.Throws<InvalidUsageException>(() => data.PINEntryTimeout = 0x10000);
			}
			finally
			{
				// Cleared so later tests in the collection do not see the PIN firmware.
				Environment.SetEnvironmentVariable("MSRAPI32_FIRMWARE", null);
			}
		}

		[Fact]
		public void CardParsingRules()
		{
			Open("%A4111^DOE/JOHN^2512?", "%B4111^DOE/JOHN 2512?", "%B4111^DOE/JOHN^2513?", "%B4111^DOE/JOHN^AB12?",
				"%B4111^DOE/JOHN^0201?");
			CreditCardReaderData data = new CreditCardReaderData();
			// Each of the first four swipes differs from the valid fifth in one spot (format code,
			// separator, month, date digits), and each leaves every parsed field empty.
			for (int i = 0; i < 4; i++)
			{
				Read(data);
				Assert.False(data.IsValid);
				Assert.Equal("", data.CardHolderName + data.CardNumber + data.CardNumberMasked + data.ExpirationDate);
			}
			Read(data);
			Assert.True(data.IsValid);
			// "0201" expires on the last day of January 2002, and a four-digit number has nothing
			// to mask.
			Assert.Equal(new DateTime(2002, 1, 31).ToShortDateString(), data.ExpirationDate);
			Assert.Equal("4111", data.CardNumberMasked);
		}
	}
}
