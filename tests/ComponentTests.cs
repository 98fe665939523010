/*
 * Drives MagStripe.MagStripe the way a form does: set DeviceName, subscribe OnRead and OnStatus,
 * toggle EnableMagstripe, then wait with Pump.Until for the events. StandIn.Swipes queues the card
 * data the device returns, in order, and must be called before the component is enabled. The
 * Reader collection keeps these tests from running alongside the other reader tests, since they
 * share the device, the queued swipes and the parameters left on it.
 */
using System;
using System.Collections.Generic;
using Symbol.MagStripe;
using Xunit;

namespace MagStripeTests
{
	/// <summary>
	/// The MagStripe component as a Windows Forms program uses it.
	/// </summary>
	[Collection("Reader")]
	public class ComponentTests
	{
		[Fact]
		public void SimulatedReaderRaisesReadsAndStatusAndDisables()
		{
			// Three rounds on fresh components show that enabling and disabling can repeat, and
			// each disable must release the reader, as the null Reader check confirms.
			for (int round = 0; round < 3; round++)
			{
				MagStripe.MagStripe ms = new MagStripe.MagStripe();
				List<string> reads = new List<string>();
				List<string> states = new List<string>();
				ms.OnRead += (s, d) => reads.Add(string.Join("|", d.Result, d.Text, d.CardHolderName, d.CardNumber,
					d.CardNumberMasked, d.ExpirationDate, d.Source));
				ms.OnStatus += (s, st) => states.Add(st.Text);
				ms.DeviceName = "Simulate";
				ms.EnableMagstripe = true;
				Assert.True(Pump.Until(() => reads.Count >= 3));
				ms.EnableMagstripe = false;

				Assert.False(ms.EnableMagstripe);
				Assert.Null(ms.Reader);
				// Masking keeps the last four characters and replaces the rest with X, so
				// "Card:01" becomes "XXXd:01"; the date "0112" becomes the last day of December
				// 2001.
				Assert.Equal(string.Join("|", Symbol.Results.SUCCESS, "%BCard:01^Name:01^0112?", "Name:01", "Card:01",
					"XXXd:01", new DateTime(2001, 12, 31).ToShortDateString(), "MSRSimulate:COMx"), reads[0]);
				Assert.StartsWith("SUCCESS|%BCard:03^", reads[2]);
				Assert.Contains("State = Ready", states);
				Assert.Contains("State = Idle", states);
			}
		}

		[Fact]
		public void StandInReaderRaisesDecodedReads()
		{
			StandIn.Swipes("%B4111111111111111^DOE/JOHN^2512101?;4111111111111111=2512101?",
				"%B4111111111111111^DOE/JOHN^2512101?;4111111111111111=2512101?;0123456789?");
			MagStripe.MagStripe ms = new MagStripe.MagStripe();
			List<string> reads = new List<string>();
			ms.OnRead += (s, d) => reads.Add(string.Join("|", d.Result, d.Track1Decode, d.Track2Decode, d.Track3Decode,
				d.Track1Data, d.Track2Data, d.Track3Data, d.Source, d.CardHolderName, d.CardNumberMasked, d.ExpirationDate));
			ms.EnableMagstripe = true;
			Assert.True(Pump.Until(() => reads.Count == 2));
			// After both queued swipes are read the component has already started another read, so
			// exactly one stays pending until disable.
			Assert.True(Pump.Until(() => ms.Reader.Info.PendingReads == 1));
			ms.EnableMagstripe = false;

			// The sentinels are stripped from the track data, and "2512" expires on the last day
			// of December 2025; the {0} slot holds track 3, empty when the swipe has none.
			string tail = "|B4111111111111111^DOE/JOHN^2512101|4111111111111111=2512101|{0}|MSR3000:COM1|DOE/JOHN|XXXXXXXXXXXX1111|"
				+ new DateTime(2025, 12, 31).ToShortDateString();
			Assert.Equal("SUCCESS|True|True|False" + string.Format(tail, ""), reads[0]);
			Assert.Equal("SUCCESS|True|True|True" + string.Format(tail, "0123456789"), reads[1]);
		}

		/// <summary>
		/// Runs one swipe through the component so its parameters are pushed to the device, then
		/// disables it again.
		/// </summary>
		static void ReadOnce(MagStripe.MagStripe ms)
		{
			StandIn.Swipes("%BCARD^NAME^3001?");
			int reads = 0;
			ms.OnRead += (s, d) => reads++;
			ms.EnableMagstripe = true;
			Assert.True(Pump.Until(() => reads == 1));
			ms.EnableMagstripe = false;
		}

		[Fact]
		public void ComponentParametersReachTheReader()
		{
			MagStripe.MagStripe first = new MagStripe.MagStripe();
			first.MagStripeParams.ReservedChar1.format = '1';
			first.MagStripeParams.ReservedChar1.sr_bits = (char)0x21;
			ReadOnce(first);
			// The second leaves format and sr_bits zero, which keeps the reader's values.
			MagStripe.MagStripe second = new MagStripe.MagStripe();
			second.MagStripeParams.Preamble = "AB";
			second.MagStripeParams.Terminator = MagStripe.TerminatorChars.CR_MODE;
			second.MagStripeParams.ReservedChar1.sr_ascii = 'A';
			ReadOnce(second);

			// A fresh Reader sees values set by both components, so parameters stay on the device
			// after each component is disabled.
			Reader reader = new Reader();
			reader.Actions.Enable();
			try
			{
				Assert.Equal("AB", reader.Parameters.Preamble);
				Assert.Equal(TerminatorChars.CR_MODE, reader.Parameters.Terminator);
				Assert.Equal((byte)'1', reader.Parameters.ReservedChar1.format);
				Assert.Equal('A', reader.Parameters.ReservedChar1.sr_ascii);
				Assert.Equal(0x21, reader.Parameters.ReservedChar1.sr_bits);
			}
			finally
			{
				reader.Actions.Disable();
				reader.Dispose();
			}
		}

		[Fact]
		public void UnknownDeviceNameThrowsAndStaysDisabled()
		{
			MagStripe.MagStripe ms = new MagStripe.MagStripe();
			ms.DeviceName = "MSR9999";
			Assert.Throws<Symbol.Exceptions.OperationFailureException>(() => ms.EnableMagstripe = true);
			Assert.False(ms.EnableMagstripe);
			// The failed enable still leaves a Reader behind, which is disposed here so later
			// tests can open the device.
			ms.Reader.Dispose();
		}

		[Fact]
		public void RemovedDeviceIsReportedAndReadingStops()
		{
			StandIn.Swipes("!20000021");
			MagStripe.MagStripe ms = new MagStripe.MagStripe();
			List<Symbol.Results> results = new List<Symbol.Results>();
			ms.OnRead += (s, d) => results.Add(d.Result);
			ms.EnableMagstripe = true;
			Assert.True(Pump.Until(() => results.Count == 1));
			// With 300 ms allowed and nothing pending, the component does not start another read
			// once the device is reported removed.
			Assert.False(Pump.Until(() => ms.Reader.Info.PendingReads > 0, 300));
			ms.EnableMagstripe = false;
			Assert.Equal(Symbol.Results.MSR3000_ERR_DEVICEREMOVED, Assert.Single(results));
		}
	}
}
