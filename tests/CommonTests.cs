/*
 * Checks pieces under Symbol that run without the reader: the component's track separator range,
 * file-based string lookup and the stopwatch. The resources test changes the static
 * Symbol.Resources.Path, which other code reads too.
 */
using System;
using System.IO;
using System.Resources;
using System.Threading;
using Xunit;

namespace MagStripeTests
{
	/// <summary>
	/// The common parts under Symbol that need no native library.
	/// </summary>
	public class CommonTests
	{
		[Fact]
		public void ComponentTrackSeparatorRejectsOutOfRangeAndKeepsValue()
		{
			MagStripe.MagStripeParameters p = new MagStripe.MagStripeParameters();
			p.TrackSeparator = 7;
			// Both out-of-range writes must fail without touching the stored 7, so the accepted
			// range includes neither 256 nor -1.
			Assert.ThrowsAny<Exception>(() => p.TrackSeparator = 256);
			Assert.ThrowsAny<Exception>(() => p.TrackSeparator = -1);
			Assert.Equal(7, p.TrackSeparator);
		}

		[Fact]
		public void ResourcesGetStringReadsFileBasedResources()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			using (ResourceWriter w = new ResourceWriter(Path.Combine(dir, "Strings.resources")))
			{
				w.AddResource("Greeting", "Hello");
			}
			Symbol.Resources.Path = dir;
			Assert.Equal("Hello", Symbol.Resources.GetString("Greeting", "Strings"));
			Assert.Null(Symbol.Resources.GetString("Missing", "Strings"));
			// An unknown resource name gives null, while a missing resource file gives the text
			// "Exception" instead.
			Assert.Equal("Exception", Symbol.Resources.GetString("Greeting", "NoSuchFile"));
		}

		[Fact]
		public void StopwatchMeasuresASleep()
		{
			Symbol.Stopwatch sw = new Symbol.Stopwatch();
			sw.start();
			Thread.Sleep(50);
			Assert.True(sw.stop().TotalMilliseconds >= 50);
		}
	}
}
