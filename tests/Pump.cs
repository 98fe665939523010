using System;
using System.Threading;
using System.Windows.Forms;

namespace MagStripeTests
{
	/// <summary>
	/// Runs this thread's messages, where reader events arrive, until a condition holds or time is up.
	/// </summary>
	static class Pump
	{
		public static bool Until(Func<bool> done, int ms = 10000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!done())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				Thread.Sleep(5);
			}
			return true;
		}
	}
}
