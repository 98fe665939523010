using System;
using System.Collections.Generic;
using Symbol.MagStripe;
using Xunit;

namespace MagStripeTests
{
	/// <summary>
	/// The MagStripe component as a Windows Forms program uses it.
	/// </summary>
	public class ComponentTests
	{
		[Fact]
		public void SimulatedReaderRaisesReadsAndStatusAndDisables()
		{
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
				Assert.Equal(string.Join("|", Symbol.Results.SUCCESS, "%BCard:01^Name:01^0112?", "Name:01", "Card:01",
					"XXXd:01", new DateTime(2001, 12, 31).ToShortDateString(), "MSRSimulate:COMx"), reads[0]);
				Assert.StartsWith("SUCCESS|%BCard:03^", reads[2]);
				Assert.Contains("State = Ready", states);
				Assert.Contains("State = Idle", states);
			}
		}
	}
}
