using System;
using System.Windows.Forms;

namespace MagStripeExample
{
	/// <summary>
	/// A Windows Forms host of the MagStripe component: prints each status and each card read, and
	/// leaves after a number of reads. Arguments: [reads, 3 by default] [DeviceName].
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			int count = args.Length > 0 ? int.Parse(args[0]) : 3;
			int reads = 0;
			MagStripe.MagStripe magStripe = new MagStripe.MagStripe();
			if (args.Length > 1)
				magStripe.DeviceName = args[1];
			magStripe.OnStatus += (sender, status) => Console.WriteLine("Status: " + status.Text);
			magStripe.OnRead += (sender, data) =>
			{
				Console.WriteLine("Read {0}: {1} | {2} | {3} | {4} | {5}", ++reads, data.Result, data.Text,
					data.CardHolderName, data.CardNumberMasked, data.ExpirationDate);
				// A removed device reads no more.
				if (reads == count || data.Result != Symbol.Results.SUCCESS)
					Application.Exit();
			};
			magStripe.EnableMagstripe = true;
			Application.Run();
			magStripe.EnableMagstripe = false;
			return 0;
		}
	}
}
