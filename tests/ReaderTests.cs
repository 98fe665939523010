/*
 * Exercises Symbol.MagStripe.Reader on the Simulate device, whose reads produce numbered cards
 * such as "Card:01" without any queued swipe. One static Device is shared, and each test instance
 * opens a Reader on it that Dispose disables and frees, because only one Reader may hold the
 * device at a time. Event tests subscribe ReadNotify and StatusNotify and drain the queues with
 * GetNextReaderData and GetNextStatus inside the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Symbol;
using Symbol.Attributes;
using Symbol.Exceptions;
using Symbol.MagStripe;
using Xunit;

namespace MagStripeTests
{
	/// <summary>
	/// Symbol.MagStripe.Reader on the simulated reader: actions, events, parameters and settings tools.
	/// </summary>
	[Collection("Reader")]
	public class ReaderTests : IDisposable
	{
		/// <summary>
		/// Shared by all tests; a second Reader on it throws until the first is disposed.
		/// </summary>
		static Device m_device = new Device("Simulate");
		Reader m_reader = new Reader(m_device);

		public void Dispose()
		{
			m_reader.Actions.Disable();
			m_reader.Dispose();
		}

		[Fact]
		public void ReadRaisesReadAndStatusEvents()
		{
			List<Symbol.MagStripe.ReaderData> reads = new List<Symbol.MagStripe.ReaderData>();
			List<States> states = new List<States>();
			m_reader.ReadNotify += (s, e) => reads.Add(m_reader.GetNextReaderData());
			m_reader.StatusNotify += (s, e) => states.Add(m_reader.GetNextStatus().State);
			CreditCardReaderData data = new CreditCardReaderData();
			// Reading before Enable is a usage error; reading while one is pending is refused with
			// a different exception below.
			Assert.Throws<InvalidUsageException>(() => m_reader.Actions.Read(data));

			m_reader.Actions.Enable();
			Assert.True(m_reader.Info.IsEnabled);
			Assert.True(m_reader.Info.IsSimulating);
			m_reader.Actions.Read(data);
			Assert.Equal(1, m_reader.Info.PendingReads);
			Assert.Throws<InvalidRequestException>(() => m_reader.Actions.Read(data));
			Assert.True(Pump.Until(() => reads.Count == 1 && states.Contains(States.IDLE)));
			// GetNextReaderData hands back the very object given to Read, now filled in.
			Assert.Same(data, reads[0]);
			Assert.Equal(Results.SUCCESS, data.Result);
			Assert.Equal("Read Complete", data.EventStatus);
			// The first character of track 1 is the format code, so the card text starts at index
			// 1.
			Assert.Equal("Card:01", data.Track1Data.Substring(1, 7));
			Assert.Contains(States.READY, states);

			m_reader.Actions.Read(data);
			m_reader.Actions.Flush();
			Assert.Equal(0, m_reader.Info.PendingReads);
			Assert.Throws<ArgumentException>(() => new Reader(m_device));
		}

		[Fact]
		public void ReadStartedByTheReadHandlerStaysPending()
		{
			CreditCardReaderData data = new CreditCardReaderData();
			int reads = 0;
			// The handler starts the second read from inside the first read's notification.
			m_reader.ReadNotify += (s, e) => { if (++reads == 1) m_reader.Actions.Read(data); };
			m_reader.Actions.Enable();
			m_reader.Actions.Read(data);
			Assert.True(Pump.Until(() => reads == 1));
			Thread.Sleep(100);
			// The reused data object shows the pending state until the second read completes.
			Assert.Equal(Results.E_SCN_READPENDING, data.Result);
			Assert.Throws<InvalidRequestException>(() => m_reader.Actions.Read(data));
			Assert.True(Pump.Until(() => reads == 2));
		}

		[Fact]
		public void StatusFollowsEveryStateChange()
		{
			List<States> states = new List<States>();
			m_reader.StatusNotify += (s, e) => states.Add(m_reader.GetNextStatus().State);
			m_reader.Actions.Enable();
			// The pause lets the first IDLE arrive before the disable; the array assert then
			// checks that all three changes arrived, in order.
			Thread.Sleep(100);
			m_reader.Actions.Disable();
			m_reader.Actions.Enable();
			Pump.Until(() => states.Count == 3, 1000);
			Assert.Equal(new[] { States.IDLE, States.STOPPED, States.IDLE }, states.ToArray());
		}

		[Fact]
		public void ParametersCheckSizeAndRange()
		{
			// Parameters cannot be read before Enable.
			Assert.Throws<ArgumentNullException>(() => m_reader.Parameters);
			m_reader.Actions.Enable();
			MagStripeParams p = m_reader.Parameters;
			// The exception's Result carries the driver code: an 11-character preamble is too long
			// while 10 is accepted below, and the separator range ends before 256.
			Assert.Equal((int)Results.MSR3000_ERR_SIZE, Assert.Throws<OperationFailureException>(() => p.Preamble = "12345678901").Result);
			Assert.Equal((int)Results.MSR3000_ERR_PARAMETER, Assert.Throws<OperationFailureException>(() => p.TrackSeparator = 256).Result);
			Assert.Equal((int)Results.MSR3000_ERR_SIZE, Assert.Throws<OperationFailureException>(() => p.Track1Format = "123456").Result);
			p.Preamble = "1234567890";
			Assert.Equal("1234567890", p.Preamble);

			ReservedChar[] rc = { p.ReservedChar1, p.ReservedChar2, p.ReservedChar3, p.ReservedChar4, p.ReservedChar5, p.ReservedChar6 };
			for (int i = 0; i < rc.Length; i++)
				rc[i].format = (byte)(i + 1);
			// The six reserved characters are separate objects, each keeping its own format.
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, rc.Select(r => r.format));
		}

		[Fact]
		public void RestoreBringsBackSavedParameters()
		{
			// Save and Restore also work on a reader that is not enabled.
			m_reader.Changes.Restore(m_reader.Changes.Save());
			m_reader.Actions.Enable();
			m_reader.Parameters.Terminator = TerminatorChars.CR_MODE;
			m_reader.Parameters.Preamble = "AB";
			object saved = m_reader.Changes.Save();
			m_reader.Parameters.Terminator = TerminatorChars.LF_MODE;
			m_reader.Parameters.Preamble = "XYZ";
			m_reader.Changes.Restore(saved);
			Assert.Equal(TerminatorChars.CR_MODE, m_reader.Parameters.Terminator);
			Assert.Equal("AB", m_reader.Parameters.Preamble);
		}

		[Fact]
		public void PropertiesDescribeTheSettings()
		{
			PropertyAttribute[] top = m_reader.GetProperties();
			Assert.Single(top);
			Assert.Equal("MagStripe Parameters", top[0].Name.s);
			Assert.True(top[0].IsClass);
			Assert.Equal(typeof(MagStripeParams), top[0].SubClass.t);

			m_reader.Actions.Enable();
			PropertyAttribute[] props = m_reader.Parameters.GetProperties();
			Assert.Equal(7, props.Length);
			PropertyAttribute term = PropertyAttribute.FindPropertyByString(props, "Terminator");
			Assert.Equal(new string[] { "CR,LF", "CR", "LF", "None" }, term.ValueStrings);
			// The index of each value string matches the enum's value, so LF_MODE is index 2.
			Assert.Equal((int)TerminatorChars.LF_MODE, term.FindValueIndexByString("LF"));
			// One entry per separator value, matching the range check that rejects 256.
			Assert.Equal(256, PropertyAttribute.FindPropertyByString(props, "TrackSeparator").ValueList.Length);

			m_reader.Parameters.Terminator = TerminatorChars.CR_MODE;
			Assert.Equal(1, term.GetIndex());
			term.SetIndex(3);
			Assert.Equal(TerminatorChars.NO_TERM_MODE, m_reader.Parameters.Terminator);

			m_reader.Parameters.Terminator = (TerminatorChars)'9';
			// A value outside the list maps to index 0, but in debug mode it throws instead;
			// DebugMode is static, hence the reset in finally.
			Assert.Equal(0, term.GetIndex());
			Options.DebugMode = true;
			try
			{
				Assert.Throws<DebugModeUnsupportedEnumValue>(() => term.GetIndex());
			}
			finally
			{
				Options.DebugMode = false;
			}
		}
	}
}
